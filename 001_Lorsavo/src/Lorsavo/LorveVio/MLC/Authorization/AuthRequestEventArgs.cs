/*
 * Carries the outcome of a sign-in or token renewal to AuthRequestFinishedEvent handlers.
 */
using System;

namespace Lorsavo.LorveVio.MLC.Authorization
{
    public class AuthRequestEventArgs : EventArgs
    {
        public AuthRequestEventArgs(AuthRequestStatus status)
        {
            Status = status;
        }

        public AuthRequestStatus Status { get; private set; }
    }
}
