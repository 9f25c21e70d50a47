using System;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;

namespace LMSWcfServices.AuthenticateLib
{
    /// <summary>
    /// Decides for each request whether the caller may run the operation named in the SOAP Action
    /// header. The last two segments of the Action give the operation and the contract name. The
    /// repository's permission check for the caller's service user under 'LMSServicesClient' then
    /// decides. Any exception raised during the check denies access.
    /// </summary>
    public class ServiceAuthorization : ServiceAuthorizationManager
    {
        protected override Boolean CheckAccessCore(OperationContext operationContext)
        {
            // Starts as true, so a null or empty Action grants access without any lookup.
            bool access = true;
            try
            {
                // extract the action URI from the OperationContext. Match this against the claims
                // in the AuthorizationContext of the incoming Principal in the OperationContext.
                string action = operationContext.RequestContext.RequestMessage.Headers.Action;

                if (action != null && !(action.Equals("")))
                {
                    string[] parameters = action.Split('/');
                    if (parameters != null && parameters.Length > 0)
                    {
                        //Operation is the last segment and the interface the 2nd last, eg: http://tempuri.org/ILMSServices/GetCourseList
                        string operation = parameters[parameters.Length - 1];
                        string interfaceName = parameters[parameters.Length - 2];
                        DataRespository.DataRespository dr = new DataRespository.DataRespository();
                        string currentPrincipal = operationContext.ServiceSecurityContext.PrimaryIdentity.Name;
                       
                        // The comparison ignores case. For other contracts, the check is skipped
                        // only when the caller's name is empty.
                        if(interfaceName.ToLower()=="ILMSServices".ToLower())
                        {
                            access = dr.CheckUserPermission(dr.GetServiceUserByUserName(currentPrincipal).Id,"LMSServicesClient", operation);

                        }
                        else
                        {
                            if(currentPrincipal=="")
                            {
                                access = true;
                            }
                            else
                            {
                                access = dr.CheckUserPermission(dr.GetServiceUserByUserName(currentPrincipal).Id,"LMSServicesClient", operation);

                            }
                        }
                       
                    }
                }


                return access;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
