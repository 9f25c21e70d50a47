/*
 * Turns the identity that WCF authenticated for a caller into a CustomPrincipal. Evaluate takes
 * the first identity from the evaluation context and stores the new principal under the context's
 * 'Principal' property.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Security.Principal;

namespace LMSWcfServices.AuthenticateLib
{
    class AuthorizationPolicy : IAuthorizationPolicy
    {
        /// <summary>
        /// A new Guid for each instance, exposed as a string through Id.
        /// </summary>
        Guid _id = Guid.NewGuid();

        public ClaimSet Issuer
        {
            get { return ClaimSet.System; }
        } 
        /// <summary>
        /// Returning true tells WCF that this policy has finished and needs no further evaluation
        /// pass; the state argument is not used.
        /// </summary>
        public bool Evaluate(EvaluationContext evaluationContext, ref object state)
        {
            // get the authenticated client identity
            IIdentity client = GetClientIdentity(evaluationContext);

            // set the custom principal
            evaluationContext.Properties["Principal"] = new CustomPrincipal(client);
            return true;
        }

        IIdentity GetClientIdentity(EvaluationContext evaluationContext)
        {
            object obj;
            // Returns the first entry of the identity list that WCF stores under 'Identities'.
            evaluationContext.Properties.TryGetValue("Identities", out obj);
            IList<IIdentity> identities = obj as IList<IIdentity>;
            return identities[0];
        }

        public string Id {get{return this._id.ToString();}}
    }
}
