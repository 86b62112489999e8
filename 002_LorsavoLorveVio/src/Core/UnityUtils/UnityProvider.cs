/*
 * IUnityProvider on a host MonoBehaviour: coroutines run on the host, and a component added to the
 * host's object raises UpdateEvent, runs the dispatcher's queue on the main thread each frame,
 * reports screen orientation and size changes, and forwards application pause.
 */
using System;
using System.Collections;
using Lorsavo.LorveVio.Core.Threading;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    /// <summary>
    /// Instances are built only through Create. Each instance adds its own FrameEvents component,
    /// so two providers on one host get two dispatchers and two sets of events.
    /// </summary>
    public class UnityProvider : IUnityProvider
    {
        readonly MonoBehaviour host;

        UnityProvider(MonoBehaviour host)
        {
            this.host = host;
            Dispatcher = new Dispatcher();
            // Provider must be set before the component's first Update, which dereferences it;
            // Update is not called during AddComponent, so assigning it here is in time.
            host.gameObject.AddComponent<FrameEvents>().Provider = this;
        }

        public static UnityProvider Create(MonoBehaviour host)
        {
            return new UnityProvider(host);
        }

        public event Action UpdateEvent;
        public event EventHandler<ScreenEventArgs> ScreenChangedEvent;
        public event EventHandler<ApplicationPauseEventArgs> ApplicationPauseEvent;

        public Dispatcher Dispatcher { get; private set; }

        public ScreenOrientation ScreenOrientation
        {
            // This is read live from Screen on each call, not taken from the value FrameEvents
            // caches for its change check.
            get { return Screen.orientation; }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return host.StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            host.StopCoroutine(routine);
        }

        public GameObject CreateChild(string name)
        {
            var child = new GameObject(name);
            // With worldPositionStays false, the child keeps its default local position, rotation
            // and scale, so it sits at the host's origin.
            child.transform.SetParent(host.transform, false);
            return child;
        }

        public void UnloadUnusedAssets()
        {
            // The returned asynchronous operation is discarded, so callers cannot wait for the
            // unload to finish.
            Resources.UnloadUnusedAssets();
        }

        class FrameEvents : MonoBehaviour
        {
            internal UnityProvider Provider;
            ScreenOrientation orientation;
            int width;
            int height;

            /// <summary>
            /// Seeding the cache here means the first Update raises no change event; a change that
            /// happens before Start is never reported.
            /// </summary>
            void Start()
            {
                orientation = Screen.orientation;
                width = Screen.width;
                height = Screen.height;
            }

            void Update()
            {
                // The dispatcher's queue runs before the screen check and UpdateEvent, so handlers
                // see its effects in the same frame.
                Provider.Dispatcher.ExecuteQueue();

                // A resize alone also fires ScreenChangedEvent, and its args then carry the
                // unchanged orientation. The cache is updated before raising, so a handler that
                // changes the screen again triggers a new event next frame.
                if (orientation != Screen.orientation || width != Screen.width || height != Screen.height)
                {
                    orientation = Screen.orientation;
                    width = Screen.width;
                    height = Screen.height;
                    if (Provider.ScreenChangedEvent != null)
                    {
                        Provider.ScreenChangedEvent(Provider, new ScreenEventArgs(orientation));
                    }
                }

                if (Provider.UpdateEvent != null)
                {
                    Provider.UpdateEvent();
                }
            }

            /// <summary>
            /// Unity sends this message only to the component, so it is forwarded with the provider
            /// as sender.
            /// </summary>
            void OnApplicationPause(bool isPaused)
            {
                if (Provider.ApplicationPauseEvent != null)
                {
                    Provider.ApplicationPauseEvent(Provider, new ApplicationPauseEventArgs(isPaused));
                }
            }
        }
    }
}
