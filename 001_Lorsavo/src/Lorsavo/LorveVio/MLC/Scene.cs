/*
 * An abstract base for a scene. It holds the id, display data, camera clip planes, views and
 * parameters, and hands its state, active view, showing and hiding to its SceneController.
 * Controller must be assigned before Initialize, which initializes the controller and subscribes
 * to its visibility events. Each visibility change is logged to the session manager as a Show or
 * Hide entry and then raised again with the scene itself as sender. Show and Hide only log and
 * forward to the controller; the actual hiding completes later, when the layer's fade-out ends.
 */
using System;
using UnityEngine;

using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.MLC.Parameters;
using Lorsavo.LorveVio.MLC.Session;

namespace Lorsavo.LorveVio.MLC {
    /// <summary>
    /// A scene that can contain multiple <see cref="View"/>s and <see cref="IParameter"/>s
    /// </summary>
    public abstract class Scene : IEntity {
        private static readonly Lorsavo.LorveVio.Core.Logger.ILogger Log = LoggerFactory.GetLoggerForClass();

        private readonly ISessionManager sessionManager;

        #region Properties

        /// <summary>
        /// The unique scene ID
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// The human-readable scene name that is displayed to the user
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The sprite displayed in the user interface menu to reference this scene
        /// </summary>
        public Sprite Thumbnail { get; set; }

        /// <summary>
        /// The scenes thumbnail name
        /// </summary>
        public string ThumbnailName { get; set; }

        /// <summary>
        /// The near plane distance for camera culling
        /// </summary>
        public float NearPlane { get; set; }

        /// <summary>
        /// The far plane distance for camera culling
        /// </summary>
        public float FarPlane { get; set; }

        /// <summary>
        /// Entity is loaded asynchronously in background
        /// </summary>
        public bool LoadAsync { get; set; }

        /// <summary>
        /// The scene's current entity state
        /// </summary>
        public EntityState State {
            // Both State and ActiveView are read through Controller, so reading them before
            // Controller is assigned throws a NullReferenceException.
            get { return Controller.State; }
        }

        /// <summary>
        /// The LorveVio app holding the scene
        /// </summary>
        public LorveVioApp LorveVioApp { get; private set; }

        /// <summary>
        /// List of views contained in this scene
        /// </summary>
        public EntityCollection<View> Views { get; private set; }

        /// <summary>
        /// List of parameters contained in this scene
        /// </summary>
        public EntityCollection<IParameter> Parameters { get; private set; }

        /// <summary>
        /// The currently visible view
        /// </summary>
        public View ActiveView {
            get { return Controller.ActiveView; }
        }

        public SceneController Controller { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Triggered when scene becomes visible
        /// </summary>
        public event EventHandler<SceneEventArgs> SceneVisibleEvent;

        /// <summary>
        /// Triggered when scene becomes hidden
        /// </summary>
        public event EventHandler<SceneEventArgs> SceneHiddenEvent;

        #endregion

        /// <summary>
        /// Views and Parameters start empty, and Controller is left unset for the caller to assign.
        /// </summary>
        protected Scene(string id, LorveVioApp lorveVioApp, ISessionManager sessionManager) {
            this.Id = id;
            this.LorveVioApp = lorveVioApp;
            this.Views = new EntityCollection<View>();
            this.Parameters = new EntityCollection<IParameter>();
            this.sessionManager = sessionManager;
        }

        /// <summary>
        /// Initialize the scene
        /// </summary>
        public virtual void Initialize() {
            // Handlers are added on every call, so this should run once per scene; a second call
            // would log and raise each visibility event twice.
            Controller.Initialize(this);

            Controller.SceneVisibleEvent += HandleSceneVisible;
            Controller.SceneHiddenEvent += HandleSceneHidden;
        }

        /// <summary>
        /// Shows the scene and optionally pushes it to the history stack
        /// </summary>
        /// <param name="pushToHistory"></param>
        public void Show(bool pushToHistory = true) {
            Log.Info("Show scene with id: " + Id);

            // With pushToHistory true, the controller pushes its hide action once the scene has
            // actually been shown.
            Controller.Show(pushToHistory);
        }

        /// <summary>
        /// Hides the scene and optionally pop it from the history stack
        /// </summary>
        /// <param name="popFromHistory"></param>
        public void Hide(bool popFromHistory = true) {
            Log.Info("Hide scene with id: " + Id);

            // The hide only begins here; visibility events follow when the controller's layer
            // finishes fading out.
            Controller.Hide(popFromHistory);
        }

        private void HandleSceneVisible(object sender, SceneEventArgs sceneArgs) {
            // The session entry is written before subscribers are notified, so listeners run after
            // the visit is already recorded.
            sessionManager.LogEntry(this, ActionType.Show);
            OnSceneEvent(SceneVisibleEvent, sceneArgs);
        }

        private void HandleSceneHidden(object sender, SceneEventArgs sceneArgs) {
            sessionManager.LogEntry(this, ActionType.Hide);
            OnSceneEvent(SceneHiddenEvent, sceneArgs);
        }

        private void OnSceneEvent(EventHandler<SceneEventArgs> handler, SceneEventArgs sceneArgs) {
            // The handler arrives as a parameter copy, so the null check and the call both use the
            // same delegate value.
            if (handler != null) {
                handler(this, sceneArgs);
            }
        }
    }
}
