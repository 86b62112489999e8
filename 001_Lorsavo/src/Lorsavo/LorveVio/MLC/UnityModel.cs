/*
 * The Unity object of a model, loaded from its resource through the model manager. Load starts
 * loading once and raises ModelLoadedEvent when the object is there (at once if the resource is
 * at hand); Show activates it for a view, HideImmediate deactivates it, Release unloads it.
 */
using System;
using Lorsavo.LorveVio.Core.Logger;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class UnityModel
    {
        private static readonly Lorsavo.LorveVio.Core.Logger.ILogger Log = LoggerFactory.GetLoggerForClass();

        /// <summary>
        /// Ordered: a state at or after Loaded means the object is there.
        /// </summary>
        public enum ModelState
        {
            Unloaded,
            Loading,
            Loaded,
            Visible
        }

        private readonly IModelManager modelManager;

        public UnityModel(string resourceId, ModelType modelType, IModelManager modelManager)
        {
            ResourceId = resourceId;
            ModelType = modelType;
            this.modelManager = modelManager;
        }

        public event EventHandler<UnityModelEventArgs> ModelLoadedEvent;

        public event EventHandler<UnityModelEventArgs> ModelHiddenEvent;

        public string ResourceId { get; private set; }

        public ModelType ModelType { get; private set; }

        public ModelState State { get; private set; }

        public View ActiveView { get; private set; }

        public GameObject GameObject { get; set; }

        public void Load()
        {
            if (State != ModelState.Unloaded)
            {
                return;
            }

            State = ModelState.Loading;
            modelManager.LoadUnityModel(this)
                .Then(unityModel =>
                {
                    if (State == ModelState.Loading)
                    {
                        State = ModelState.Loaded;
                        Raise(ModelLoadedEvent);
                    }
                    return unityModel;
                })
                .Catch(e =>
                {
                    State = ModelState.Unloaded;
                    Log.Error("Can not load model " + ResourceId, e);
                });
        }

        public void Show(View view)
        {
            if (State < ModelState.Loaded)
            {
                return;
            }

            ActiveView = view;
            GameObject.SetActive(true);
            State = ModelState.Visible;
        }

        public void HideImmediate()
        {
            ActiveView = null;
            if (State == ModelState.Visible)
            {
                GameObject.SetActive(false);
                State = ModelState.Loaded;
            }
            Raise(ModelHiddenEvent);
        }

        public void Release()
        {
            if (State == ModelState.Unloaded)
            {
                return;
            }

            ActiveView = null;
            State = ModelState.Unloaded;
            modelManager.ReleaseUnityModel(this);
        }

        private void Raise(EventHandler<UnityModelEventArgs> handler)
        {
            if (handler != null)
            {
                handler(this, new UnityModelEventArgs(this));
            }
        }
    }
}
