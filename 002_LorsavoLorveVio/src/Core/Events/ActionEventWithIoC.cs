using System;
using Lorsavo.LorveVio.Core.IoC;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Events
{
    /// <summary>
    /// This is a base action event class that will always initialize IoC if the instance is not already
    /// initialized. This is useful for some Unity classes because the constructors are not called.
    /// Their instances are serialized by Unity or created using CreateInstance. Because their
    /// constructor is not called, IoC must be explicitly initialized.
    /// </summary>
    [Serializable]
    public abstract class ActionEventWithIoC : IActionEvent
    {
        #region Instance Variables

        private bool isIoCInitialized = false;

        #endregion

        #region Constructors

        protected ActionEventWithIoC()
        {

        }

        #endregion

        #region IActionEvent

        public virtual void Invoke()
        {
            Initialize();
        }

        #endregion

        #region Utilities

        protected virtual bool Initialize()
        {
            if (isIoCInitialized)
            {
                return true;
            }

            IoCContainer.Instance.BuildUp(this);
            isIoCInitialized = true;

            return isIoCInitialized;
        }

        #endregion
    }
}
