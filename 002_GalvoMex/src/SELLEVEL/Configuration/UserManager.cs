using System;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;

namespace SELLEVEL.Configuration
{
    /// <summary>
    /// The current user's name and group memberships, and a check of a user name and password.
    /// </summary>
    public class UserManager
    {
        private readonly WindowsPrincipal _principal;

        public UserManager()
        {
            _principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
        }

        public string UserName
        {
            get { return Environment.UserName; }
        }

        public bool IsGroupMember(string groupName)
        {
            return _principal.IsInRole(groupName);
        }

        public bool VerifyCredentials(string userName, string password)
        {
            ContextType contextType = string.Equals(Environment.UserDomainName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) ? ContextType.Machine : ContextType.Domain;
            using (PrincipalContext context = new PrincipalContext(contextType))
                return context.ValidateCredentials(userName, password);
        }
    }
}
