using System;
using System.Collections.ObjectModel;
using System.IdentityModel.Policy;
using System.ServiceModel;
using System.Threading;

namespace LMSWcfServices
{
    /// <summary>
    /// Hosts LMSServices with the endpoints, login and permissions of App.config, in place of the
    /// .svc activation of IIS, and runs until the process is stopped.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (ServiceHost host = new ServiceHost(typeof(LMSServices)))
            {
                host.Authorization.ExternalAuthorizationPolicies = new ReadOnlyCollection<IAuthorizationPolicy>(
                    new IAuthorizationPolicy[] { new AuthenticateLib.AuthorizationPolicy() });
                host.Open();
                foreach (Uri address in host.BaseAddresses)
                    Console.WriteLine("LMSServices listening on " + address);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
