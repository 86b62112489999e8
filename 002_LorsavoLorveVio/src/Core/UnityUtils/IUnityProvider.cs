using System;
using System.Collections;
using Lorsavo.LorveVio.Core.Threading;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    /// <summary>
    /// Unity's services for code that is not a MonoBehaviour: coroutines, a per-frame event, a
    /// main-thread dispatcher, screen and pause events.
    /// </summary>
    public interface IUnityProvider
    {
        event Action UpdateEvent;
        event EventHandler<ScreenEventArgs> ScreenChangedEvent;
        event EventHandler<ApplicationPauseEventArgs> ApplicationPauseEvent;

        ScreenOrientation ScreenOrientation { get; }
        Dispatcher Dispatcher { get; }

        Coroutine StartCoroutine(IEnumerator routine);
        void StopCoroutine(Coroutine routine);
        GameObject CreateChild(string name);
        void UnloadUnusedAssets();
    }
}
