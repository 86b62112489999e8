/*
 * Receives drag, swipe and zoom gesture callbacks and republishes them as C# events: drag becomes
 * pan, a horizontal swipe becomes flick, and zoom becomes scale. One args object per event kind is
 * created in Awake, then refilled and reused on every callback. Subscribers that keep values must
 * copy them, because the next gesture overwrites them.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using System;
using TouchScript;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	/// Handle gesture events performed on the screen and forwards them to objects which implements the corresponding gesture interfaces.
	/// </summary>
	public class TouchInputController : MonoBehaviourWithLogger, IDragGestureHandler, ISwipeGestureHandler, IZoomGestureHandler
	{
		public void OnDrag(DragEventData eventData)
		{
			panEventArgs.GestureState = eventData.State;
			panEventArgs.Position = eventData.PointerEvent.position;
			panEventArgs.DeltaPosition = eventData.LocalDelta;
			OnPanGestureEvent(panEventArgs);
		}

		public void OnSwipe(SwipeEventData eventData)
		{
			// Swipes with no horizontal component are dropped, while Direction keeps the full
			// distance vector, including any vertical part.
			if (eventData.IsHorizontalSwipe)
			{
				// The flick Position is not set here, so it keeps its default or the previous
				// value.
				flickEventArgs.FlickTime = eventData.Duration;
				flickEventArgs.Direction = eventData.Distance;
				OnFlickGestureEvent(flickEventArgs);
			}
		}

		public void OnZoom(ZoomEventData eventData)
		{
			// Position on the scale args is not set here, so it stays at its default.
			scaleEventArgs.GestureState = eventData.State;
			scaleEventArgs.ScaleFactor = eventData.ZoomFactor;
			OnScaleGestureEvent(scaleEventArgs);
		}

		public event EventHandler<FlickEventArgs> FlickEventHandler;

		public event EventHandler<PanEventArgs> PanEventHandler;

		public event EventHandler<ScaleEventArgs> ScaleEventHandler;

		/// <summary>
		/// Reports the swipe recognizer's maximum duration as the flick time.
		/// </summary>
		public float FlickTime
		{
			get { return SwipeGestureRecognizer.MaxDuration; }
		}

		private void Awake()
		{
			// The args are created here, so a gesture callback that arrives before Awake would
			// find them null.
			flickEventArgs = new FlickEventArgs();
			panEventArgs = new PanEventArgs();
			scaleEventArgs = new ScaleEventArgs();
		}

		private void OnFlickGestureEvent(FlickEventArgs eventArgs)
		{
			// The null check skips raising the event when nobody has subscribed.
			if (FlickEventHandler != null)
			{
				FlickEventHandler(this, eventArgs);
			}
		}

		private void OnPanGestureEvent(PanEventArgs eventArgs)
		{
			if (PanEventHandler != null)
			{
				PanEventHandler(this, eventArgs);
			}
		}

		private void OnScaleGestureEvent(ScaleEventArgs eventArgs)
		{
			if (ScaleEventHandler != null)
			{
				ScaleEventHandler(this, eventArgs);
			}
		}

		private FlickEventArgs flickEventArgs;

		private PanEventArgs panEventArgs;

		private ScaleEventArgs scaleEventArgs;
	}
}
