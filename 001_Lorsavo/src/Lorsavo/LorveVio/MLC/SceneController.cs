/*
 * Drives a scene's lifecycle. Initialize collects the models needed at startup and at scene show.
 * Show acquires a layer, starts loading those models, and then either shows the scene at once or
 * displays the loading screen until HandleModelLoaded sees the last model loaded. Hide asks the
 * layer to fade out. When the fade-out ends, the controller hides the active view, trims history,
 * releases the models and the layer, and raises the hidden event. Zoom and projection-transition
 * matrices coming from the layer are stored and applied through the subclass's
 * UpdateProjectionMatrix. Initialize must precede Show, and layer is non-null only between Show
 * and the end of the fade-out.
 */
using Lorsavo.LorveVio.Core.Logger;

using UnityEngine;

namespace Lorsavo.LorveVio.MLC {
    public abstract class SceneController {
        private static readonly Lorsavo.LorveVio.Core.Logger.ILogger Log = LoggerFactory.GetLoggerForClass();
        /// <summary>
        /// Stays false while Show is running its own load check, so ModelLoaded callbacks raised
        /// synchronously inside LoadScene return early instead of calling ShowScene. It is set true
        /// afterwards so later callbacks can finish the show.
        /// </summary>
        private bool showSceneAfterLoad;

        protected CameraController activeCameraController;
        protected HistoryStack historyStack;

        protected Scene scene;
        protected bool pushToHistory;

        private LayerStackManager layerStackManager;
        private ModelCollector modelCollector;
        
        private SceneLayer layer;

        protected abstract SceneLayer AcquireSceneLayer();
        protected abstract void ReleaseSceneLayer();

        protected abstract void UpdateProjectionMatrix();

        /// <summary>
        /// The last zoom matrix reported by the layer. During fade-out it is interpolated back
        /// toward identity, and it is reset on each Show.
        /// </summary>
        protected Matrix4x4 zoomEndMatrix = Matrix4x4.identity;

        /// <summary>
        /// Set from projection-transition events and reset to identity on each Show.
        /// </summary>
        protected Matrix4x4 transitionMatrix = Matrix4x4.identity;

        /// <summary>
        /// Written by Hide and read by HideScene when the fade-out ends.
        /// </summary>
        protected bool popFromHistory = true;

        protected SceneController(SceneManager sceneManager, LayerStackManager layerStackManager, HistoryStack historyStack) {
            this.SceneManager = sceneManager;
            this.layerStackManager = layerStackManager;
            this.historyStack = historyStack;

            modelCollector = new ModelCollector();
        }

        public ActionHideScene HideAction { get; private set; }

        public EntityState State { get; private set; }

        public SceneLayer Layer {
            get { return layer; }
        }

        public View ActiveView {
            get { return SceneManager.GetActiveView(scene); }
        }

        public CameraController CameraController {
            get { return activeCameraController; }
        }

        protected SceneManager SceneManager { get; private set; }

        protected LayerStackManager LayerStackManager {
            get { return layerStackManager; }
        }
        /// <summary>
        /// Triggered when scene becomes visible
        /// </summary>
        public event System.EventHandler<SceneEventArgs> SceneVisibleEvent;

        /// <summary>
        /// Triggered when scene becomes hidden
        /// </summary>
        public event System.EventHandler<SceneEventArgs> SceneHiddenEvent;

        public virtual void Initialize(Scene scene) {
            this.scene = scene;

            HideAction = new ActionHideScene(scene);
            State = EntityState.Initialized;

            // Only the StartUp and SceneShow levels are collected, and this set stays fixed for
            // every later Show and release.
            modelCollector.CollectModels(scene, new ModelLoadLevel[] { ModelLoadLevel.StartUp, ModelLoadLevel.SceneShow });
        }

        public virtual void Show(bool pushToHistory = true) {
            // The request is refused when SceneManager does not allow it; the warning names the
            // currently active scene.
            if (!SceneManager.IsShowAllowed(scene)) {
                Log.WarnFormat("Show scene with ID {0} not possible because scene with ID {1} is active.", scene.Id, SceneManager.ActiveScene.Id);
                return;
            }

            // A non-null layer means an earlier Show has not finished fading out yet, so a second
            // Show is rejected.
            if(layer != null) {
                Log.Error("SceneLayer is already acquired");
                return;
            }

            this.pushToHistory = pushToHistory;
            showSceneAfterLoad = false;
            transitionMatrix = zoomEndMatrix = Matrix4x4.identity;

            layer = AcquireSceneLayer();
            // These subscriptions are made on every Show and removed in HideScene and
            // HandleLayerFadeOutEnd.
            layer.FadeOutEndEvent += HandleLayerFadeOutEnd;
            SceneManager.ViewChangedEvent += HandleViewChanged;

            LoadScene();

            bool sceneVisible = State == EntityState.Visible;

            if(!sceneVisible) {
                // An async scene shows immediately, with its models still loading. Otherwise the
                // scene shows only if every collected model is already loaded. For example, with
                // three models of which two load synchronously, the loading screen appears and the
                // third model's loaded event shows the scene.
                if(scene.LoadAsync || AllModelsLoaded()) {
                    ShowScene();
                }
                else {
                    scene.LorveVioApp.ShowLoadingScreen();
                }
            }

            // From here on, model-loaded callbacks may complete the show.
            showSceneAfterLoad = true;
            Log.InfoFormat("Show scene with id {0} ", scene.Id);
        }

        public void Hide(bool popFromHistory = true) {
            // This requires a held layer; before Show or after the fade-out ends, layer is null.
            layer.Hide();
            this.popFromHistory = popFromHistory;
        }

        public bool ContainsUnityModel(UnityModel unityModel) {
            // Walks every model in every view and compares the models with ==.
            foreach(Model model in GetModels()) {
                if(model.UnityModel == unityModel) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Enables/disables the visibility of an action point.
        /// </summary>
        /// <param name="actionPoint">Action point.</param>
        /// <param name="show">If set to <c>true</c> then show, otherwise hide.</param>
        /// <param name="immediate"></param>
        public void ShowActionPoint(ActionPoint actionPoint, bool show, bool immediate = false) {
            // This only works while a layer is held; otherwise the request is logged and ignored.
            if(layer == null) {
                Log.Error("Layer is null => Aquiring one");
                return;
            }

            layer.ShowActionPoint(actionPoint, show, immediate);
        }

        public void AddActionPoint(ActionPoint actionPoint) {
            if(layer == null) {
                Log.Error("Layer is null => Aquire one!");
                return;
            }

            layer.AddActionPoint(actionPoint);
        }

        public virtual void AddModel(Model model) {
            // Model types other than Virtual and Toon are ignored, and a layer must be held.
            switch(model.UnityModel.ModelType) {
                case ModelType.Virtual:
                    layer.AddVirtualObject(model.Transform, scene.Id, model.Id);
                    break;
                case ModelType.Toon:
                    layer.AddToonObject(model.Transform);
                    break;
            }
        }

        /// <summary>
        /// This is a lazy iterator, so views and models are read when the result is enumerated, not
        /// when the method is called.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Model> GetModels() {
            foreach(View view in scene.Views) {
                foreach(Model model in view.Models) {
                    yield return model;
                }
            }
        }

        protected virtual void ShowScene() {
            // SceneManager and State are updated before history and listeners, and only then is
            // the layer wired and shown.
            SceneManager.ShowScene(scene);
            State = EntityState.Visible;

            if(pushToHistory) {
                historyStack.Push(HideAction);
            }

            OnSceneVisible();

            // Removing the handler before adding it keeps a single subscription if ShowScene runs
            // more than once on the same layer.
            layer.FadingOutEvent -= HandleFadingOut;
            layer.FadingOutEvent += HandleFadingOut;
            layer.ZoomChangedEvent += HandleZoomChanged;
            layer.ProjectionTransitionEvent += HandleProjectionTransitionChanged;

            layer.Show(scene);
        }

        protected virtual void HideScene() {
            SceneManager.ViewChangedEvent -= HandleViewChanged;
            layer.ZoomChangedEvent -= HandleZoomChanged;
            layer.ProjectionTransitionEvent -= HandleProjectionTransitionChanged;

            // hide active view without going to history
            View activeView = SceneManager.GetActiveView(scene);
            if(activeView != null) {
                // hide active view
                activeView.Hide();
            }

            // remove history if needed
            if(popFromHistory) {
                // remove history off all view action
                historyStack.RemoveHistoryAfter(HideAction);

                // remove hide action from history
                if(historyStack.Peek() == HideAction) {
                    historyStack.Pop();
                }
            }

            // The scene is unregistered only after its view is hidden and its history is trimmed.
            SceneManager.HideScene(scene);
            State = EntityState.Hidden;
        }

        private void HandleFadingOut(object sender, Lorsavo.LorveVio.Core.MLLayerStack.MLLayerStack.LayerStackArgs e) {
            // The fade value interpolates between identity and the last zoom, so a value of 0
            // gives no zoom and 1 gives the full zoomEndMatrix.
            Matrix4x4 zoomMatrix = Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions.Matrix4x4Extension.Lerp(Matrix4x4.identity, zoomEndMatrix, e.value);
            activeCameraController.ZoomMatrix = zoomMatrix;
        }

        private bool AllModelsLoaded() {
            foreach(UnityModel unityModel in modelCollector.UnityModels) {
                // The check uses <, so any state ordered at or after Loaded counts as loaded. An
                // empty model set returns true, so a scene without models shows immediately.
                if(unityModel.State < UnityModel.ModelState.Loaded) {
                    return false;
                }
            }
            return true;
        }

        private void LoadScene() {
            Log.Info("Load scene: " + scene.Id);

            foreach(UnityModel unityModel in modelCollector.UnityModels) {
                // This subscription is removed in ReleaseScene, so repeated Shows do not stack
                // handlers.
                unityModel.ModelLoadedEvent += HandleModelLoaded;
                unityModel.Load();
            }
        }

        private void ReleaseScene() {
            Log.Info("Release scene: " + scene.Id);
            // State returns to Initialized rather than staying Hidden, so the next Show starts
            // from a not-visible scene.
            State = EntityState.Initialized;

            foreach(UnityModel unityModel in modelCollector.UnityModels) {
                unityModel.ModelLoadedEvent -= HandleModelLoaded;

                View view = unityModel.ActiveView;
                // Only models currently showing a view of this scene are hidden immediately, but
                // every collected model is released.
                if(view != null && view.Scene == scene) {
                    // Immediate hide of model. Can be still visible because of tree traversal
                    unityModel.HideImmediate();
                }

                unityModel.Release();
            }
        }

        #region Event handlers

        private void HandleProjectionTransitionChanged(object sender, ProjectionTransitionEventArgs e) {
            transitionMatrix = e.TRSMatrix;
            UpdateProjectionMatrix();
        }

        private void HandleZoomChanged(object sender, ZoomChangedEventArgs e) {
            zoomEndMatrix = e.TRSMatrix;
            // The zoom is applied to the camera now and also remembered for the fade-out
            // interpolation.
            activeCameraController.ZoomMatrix = e.TRSMatrix;
            UpdateProjectionMatrix();
        }

        private void HandleModelHidden(object sender, UnityModelEventArgs modelArgs) {
            modelArgs.UnityModel.Release();
            modelArgs.UnityModel.ModelHiddenEvent -= HandleModelHidden;
        }

        private void HandleModelLoaded(object sender, UnityModelEventArgs e) {
            // The callback is ignored once the scene is visible, and while Show's own check is
            // still running.
            if(State == EntityState.Visible || !showSceneAfterLoad) {
                return;
            }

            // Async scenes were already shown from Show, so only waiting scenes continue here.
            bool waitForModels = !scene.LoadAsync;
            if(waitForModels && AllModelsLoaded()) {
                scene.LorveVioApp.HideLoadingScreen();
                ShowScene();
            }
        }

        private void HandleViewChanged(object sender, ViewChangedEventArgs viewArgs) {
            // ViewChangedEvent is raised by SceneManager for every scene, so only changes to this
            // scene reach the layer.
            if(scene == viewArgs.Scene) {
                layer.SetView(viewArgs.ActiveView, viewArgs.PreviousView);
            }
        }

        private void HandleLayerFadeOutEnd(object sender, Lorsavo.LorveVio.Core.MLLayerStack.MLLayerStack.LayerStackArgs e) {
            Log.InfoFormat("Hide scene with id {0} ", scene.Id);

            // HideScene still needs the layer and history, so it runs first. Clearing layer
            // afterwards lets a new Show acquire one. The hidden event comes last, so listeners
            // see State as Initialized, because ReleaseScene overwrites Hidden.
            HideScene();
            ReleaseScene();

            ReleaseSceneLayer();
            layer.FadeOutEndEvent -= HandleLayerFadeOutEnd;
            layer = null;

            OnSceneHidden();
        }

        #endregion

        #region Event trigger handlers

        private void OnSceneVisible() {
            // The event is raised only when it has subscribers.
            if(SceneVisibleEvent != null) {
                SceneVisibleEvent(this, new SceneEventArgs(scene));
            }
        }

        private void OnSceneHidden() {
            if(SceneHiddenEvent != null) {
                SceneHiddenEvent(this, new SceneEventArgs(scene));
            }
        }

        #endregion
    }
}
