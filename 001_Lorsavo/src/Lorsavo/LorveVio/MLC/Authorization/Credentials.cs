/*
 * A user's sign-in data. Serializable, so auto-login credentials can be set on the setup object.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Authorization
{
    [Serializable]
    public class Credentials
    {
        [SerializeField]
        private string username;

        [SerializeField]
        private string password;

        [SerializeField]
        private string deviceId;

        public Credentials(string username, string password, string deviceId)
        {
            this.username = username;
            this.password = password;
            this.deviceId = deviceId;
        }

        public string Username { get { return username; } }
    }
}
