/*
 * Wraps an authenticated identity as an IPrincipal whose roles come from the repository. Each role
 * check, and each read of Roles, calls EnsureRoles. EnsureRoles looks up the user's single role
 * type by identity name and replaces _roles with a one-element array.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;

namespace LMSWcfServices.AuthenticateLib
{
    class CustomPrincipal : System.Security.Principal.IPrincipal
    {
        IIdentity _identity;
        string[] _roles;

        public CustomPrincipal(IIdentity identity)
        {
            _identity = identity;
        }

        public static CustomPrincipal Current
        {
            get { return Thread.CurrentPrincipal as CustomPrincipal; }
        }

        public IIdentity Identity
        {
            get { return _identity; }
        }

        public string[] Roles
        {
            get { EnsureRoles(); return _roles; }
        }

        public bool IsInRole(string role)
        {
            EnsureRoles();
            // Contains uses ordinary case-sensitive string equality against that one role.
            return _roles.Contains(role);
        }

        protected virtual void EnsureRoles()
        {
            DataRespository.DataRespository dr = new DataRespository.DataRespository();
            string rroles = dr.GetUserRoleType(Identity.Name);
            _roles = new string[] { rroles };
        }
    }
}
