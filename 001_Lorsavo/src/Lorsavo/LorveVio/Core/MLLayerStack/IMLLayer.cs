/*
 * Defines what a layer in the layer stack must offer. Each layer owns its cameras, with first,
 * last and maximum depth exposed, plus a root GameObject and a transition object. It declares six
 * fade events alongside On… methods that cover the same fade-in and fade-out phases. The alias
 * lifts LayerStackArgs out of the MLLayerStack class so every event can carry it.
 */
using LayerStackArgs = Lorsavo.LorveVio.Core.MLLayerStack.MLLayerStack.LayerStackArgs;
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Experience.ObjectFader;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.MLLayerStack
{
    public interface IMLLayer
    {
        event EventHandler<LayerStackArgs> FadeInStartEvent;
        event EventHandler<LayerStackArgs> FadingInEvent;
        event EventHandler<LayerStackArgs> FadeInEndEvent;
        event EventHandler<LayerStackArgs> FadeOutStartEvent;
        event EventHandler<LayerStackArgs> FadingOutEvent;
        event EventHandler<LayerStackArgs> FadeOutEndEvent;

        int MaxCameraDepth { get; }
        List<Camera> Cameras { get; }
        Camera LastCamera { get; }
        Camera FirstCamera { get; }
        IMLLayerTransition Transition { get; }
        GameObject LayerGameObject { get; }

        void EnableLayer(bool enable);

        void SetCameraDepth(int depth);

        void SetBackground(Texture background, float alpha, Color color);

        void EnableRendering();

        /// <summary>
        /// cameraOnly defaults to true, so callers that pass nothing get the camera-only variant.
        /// </summary>
        void DisableRendering(bool cameraOnly = true);

        void ResetCameras();

        void OnFadeInStart();

        void OnFadingIn(float value);

        void OnFadeInEnd();

        void OnFadeOutStart();

        /// <summary>
        /// This phase has no matching event among the six fade events above.
        /// </summary>
        void OnFadeOutNoReturn();

        void OnFadingOut(float value);

        void OnFadeOutEnd();
    }

    /// <summary>
    /// The same three calls serve both fade directions, and each call is told which one through
    /// isFadingIn.
    /// </summary>
    public interface IMLLayerTransition
    {
        FadeState TransitionState { get; }

        void TransitionStart(bool isFadingIn);

        void UpdateTransition(float normalizedTime, bool isFadingIn);

        void TransitionEnd(bool isFadingIn);
    }
}
