/*
 * Logs when the referenced GameObjectFactory raises InstantiationFinishedEvent, subscribing in
 * OnEnable and unsubscribing in OnDisable so at most one handler is attached at a time.
 */
using UnityEngine;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.GameObjectFactory;
using System;

namespace Lorsavo.LorveVio.Project
{
    public class GameObjectFactoryFinishedTest : MonoBehaviourWithLogger
    {
        #region Private Scene Serialized References
        [SerializeField]
        private GameObjectFactory gameObjectFactory;
        #endregion

        #region Unity Lifecycle
        /// <summary>
        /// Called from within the Unity Editor when properties are changed.
        /// </summary>
        private void OnValidate()
        {
            // Runs in the editor on inspector changes, so a missing factory is reported before
            // play rather than surfacing as an exception when OnEnable subscribes.
            if (this.gameObjectFactory == null) {
                Log.Error("Can not find reference to 'gameObjectFactory'");
            }
        }

        void OnEnable() {
            this.gameObjectFactory.InstantiationFinishedEvent += this.HandleInstantiationFinished;
        }

        void OnDisable() {
            // Removing the handler here stops the factory from holding and calling this component
            // once it is disabled or destroyed.
            this.gameObjectFactory.InstantiationFinishedEvent -= this.HandleInstantiationFinished;
        }
        #endregion

        #region GameObjectFactory Event Handler
        private void HandleInstantiationFinished(object sender, EventArgs e) {
            Log.Info("GameObjectFactory - instantation finished");   
        }
        #endregion
    }
}
