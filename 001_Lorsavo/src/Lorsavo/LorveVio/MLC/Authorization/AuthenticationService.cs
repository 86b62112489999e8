/*
 * Signs the user in with the sign-in service and keeps the login. Only its members are laid out
 * here: the sign-in itself comes with the login path, and until then every request fails.
 */
using System;

namespace Lorsavo.LorveVio.MLC.Authorization
{
    public class AuthenticationService
    {
        public event EventHandler<AuthRequestEventArgs> AuthRequestFinishedEvent;

        public string Token { get { throw NotAvailable(); } }

        public string Username { get { throw NotAvailable(); } }

        public bool IsRoot { get { throw NotAvailable(); } }

        public bool HasTestReleaseRight { get { throw NotAvailable(); } }

        public bool IsLoggedIn() { throw NotAvailable(); }

        public void RenewToken() { throw NotAvailable(); }

        public void Authorize(Credentials credentials) { throw NotAvailable(); }

        public void Logout() { throw NotAvailable(); }

        public void SetReleaseChannel(string caption) { throw NotAvailable(); }

        private static Exception NotAvailable()
        {
            return new NotSupportedException("The sign-in service is not available");
        }
    }
}
