/*
 * Checks the content server for updates and syncs the content. Only its members are laid out here:
 * the check comes with the login path, and until then every call fails.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class DeploymentServiceBehaviour : MonoBehaviour
    {
        public event EventHandler ContentSynchronizedEvent;

        public bool IsContentUpdateNecessary { get { throw NotAvailable(); } }

        public void CheckForUpdate() { throw NotAvailable(); }

        public void ShowContentErrorScreen() { throw NotAvailable(); }

        private static Exception NotAvailable()
        {
            return new NotSupportedException("The content server is not available");
        }
    }
}
