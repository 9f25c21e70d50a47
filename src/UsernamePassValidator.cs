/*
 * Checks a WCF username and password against the repository. The username is lower-cased before
 * the lookup, and returning without an exception accepts the caller.
 */
using System;
using System.IdentityModel.Selectors;
using System.ServiceModel;

namespace LMSWcfServices
{
    internal class UserNamePassValidator : UserNamePasswordValidator
    {

        DataRespository.DataRespository _dr;

        public UserNamePassValidator()
        {
            _dr = new DataRespository.DataRespository();
        }

        public override void Validate(string userName, string password)
        {
            if (userName == null || password == null)
            {
                // A null username or password is rejected before any lookup.
                throw new ArgumentNullException();
            }
            LMSWCFData.LDMSData.ServiceUser user = _dr.GetServiceUserByUserName(userName.ToLower());
            if (user != null)
            {
                // A plain case-sensitive string comparison; an unknown user and a wrong password
                // give the same fault text.
                if (!(user.Password == password))
                {
                    throw new FaultException("Incorrect Username or Password");
                }
            }
            else
            {
                throw new FaultException("Incorrect Username or Password");
            }
        }

    }
}
