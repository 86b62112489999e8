/*
 * The stack of layers on screen. Push puts a layer on top and fades it in; Pop takes it off and
 * fades it out. Each fade runs over TransitionDuration seconds of frames through the layer's
 * transition and calls the layer's fade members in order: start, every frame's value, end; a
 * fade-out passes its no-return point halfway. A layer pushed or popped again while it fades stops
 * that fade. Unity layers for the layers' cameras are handed out from the user layers and taken
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.MLLayerStack
{
    public class MLLayerStack
    {
        public class LayerStackArgs : EventArgs
        {
            public float value;
        }

        private const int FirstUnityLayer = 8;
        private const int LastUnityLayer = 31;

        private readonly IUnityProvider unityProvider;
        private readonly List<IMLLayer> layers = new List<IMLLayer>();
        private readonly List<int> freeUnityLayers = new List<int>();
        private readonly Dictionary<IMLLayer, Coroutine> fades = new Dictionary<IMLLayer, Coroutine>();

        public MLLayerStack(IUnityProvider unityProvider)
        {
            this.unityProvider = unityProvider;
            TransitionDuration = 0.5f;
            for (int layer = FirstUnityLayer; layer <= LastUnityLayer; layer++)
            {
                freeUnityLayers.Add(layer);
            }
        }

        public float TransitionDuration { get; set; }

        public IMLLayer Top
        {
            get { return layers.Count > 0 ? layers[layers.Count - 1] : null; }
        }

        public void Push(IMLLayer layer)
        {
            IMLLayer below = Top;
            layers.Remove(layer);
            layers.Add(layer);

            layer.EnableLayer(true);
            layer.SetCameraDepth(below != null && below != layer ? below.MaxCameraDepth + 1 : 0);
            StartFade(layer, FadeIn(layer));
        }

        public void Pop(IMLLayer layer)
        {
            if (!layers.Remove(layer))
            {
                return;
            }

            StartFade(layer, FadeOut(layer));
        }

        /// <summary>
        /// Takes the layer off the stack at once and stops its fade, as when it is released.
        /// </summary>
        public void Remove(IMLLayer layer)
        {
            layers.Remove(layer);
            StopFade(layer);
        }

        /// <summary>
        /// Returns count free Unity layers, or -1 for each one that is not available.
        /// </summary>
        public int[] AcquireUnityLayers(int count)
        {
            var result = new int[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = -1;
                if (freeUnityLayers.Count > 0)
                {
                    result[i] = freeUnityLayers[0];
                    freeUnityLayers.RemoveAt(0);
                }
            }
            return result;
        }

        public void ReleaseUnityLayers(int[] unityLayers)
        {
            foreach (int layer in unityLayers)
            {
                if (layer >= FirstUnityLayer && layer <= LastUnityLayer && !freeUnityLayers.Contains(layer))
                {
                    freeUnityLayers.Add(layer);
                }
            }
            freeUnityLayers.Sort();
        }

        private void StopFade(IMLLayer layer)
        {
            Coroutine running;
            if (fades.TryGetValue(layer, out running) && running != null)
            {
                unityProvider.StopCoroutine(running);
            }
            fades.Remove(layer);
        }

        private void StartFade(IMLLayer layer, IEnumerator fade)
        {
            StopFade(layer);
            fades[layer] = null;
            Coroutine started = unityProvider.StartCoroutine(fade);
            if (fades.ContainsKey(layer))
            {
                fades[layer] = started;
            }
        }

        private IEnumerator FadeIn(IMLLayer layer)
        {
            layer.Transition.TransitionStart(true);
            layer.OnFadeInStart();

            for (float time = 0f; time < 1f; )
            {
                yield return null;
                time = TransitionDuration > 0f ? Mathf.Clamp01(time + Time.deltaTime / TransitionDuration) : 1f;
                layer.Transition.UpdateTransition(time, true);
                layer.OnFadingIn(time);
            }

            fades.Remove(layer);
            layer.Transition.TransitionEnd(true);
            layer.OnFadeInEnd();
        }

        private IEnumerator FadeOut(IMLLayer layer)
        {
            layer.Transition.TransitionStart(false);
            layer.OnFadeOutStart();

            bool noReturn = false;
            for (float time = 0f; time < 1f; )
            {
                yield return null;
                time = TransitionDuration > 0f ? Mathf.Clamp01(time + Time.deltaTime / TransitionDuration) : 1f;
                layer.Transition.UpdateTransition(time, false);
                layer.OnFadingOut(1f - time);
                if (!noReturn && time >= 0.5f)
                {
                    noReturn = true;
                    layer.OnFadeOutNoReturn();
                }
            }

            fades.Remove(layer);
            layer.Transition.TransitionEnd(false);
            layer.EnableLayer(false);
            layer.OnFadeOutEnd();
        }
    }
}
