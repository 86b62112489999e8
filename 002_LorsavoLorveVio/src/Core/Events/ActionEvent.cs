/*
 * Unity-serialized list of GenericActionEvent entries that Invoke runs one after another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Events
{
    [Serializable]
    public class ActionEvent : IActionEvent
    {
        [SerializeField]
        private List<GenericActionEvent> actionEvents;

        #region Properties

        public List<GenericActionEvent> ActionEvents
        {
            get
            {
                return this.actionEvents;
            }
        }

        #endregion

        #region Constructors

        public ActionEvent()
        {

        }

        #endregion

        #region IActionEvent

        public void Invoke()
        {
            // Entries run in list order; a null list makes foreach throw, and an entry that throws
            // stops the rest.
            foreach (var actionEvent in actionEvents)
            {
                actionEvent.Invoke();
            }
        }

        #endregion
    }
}
