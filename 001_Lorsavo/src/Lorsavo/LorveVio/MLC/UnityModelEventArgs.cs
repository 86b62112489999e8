/*
 * Event data that carries one UnityModel, set once when it is constructed and read-only
 * afterwards.
 */
using System;

namespace Lorsavo.LorveVio.MLC
{
    public class UnityModelEventArgs : EventArgs
    {
        public UnityModelEventArgs(UnityModel unityModel)
        {
            UnityModel = unityModel;
        }

        public UnityModel UnityModel { get; private set; }
    }
}
