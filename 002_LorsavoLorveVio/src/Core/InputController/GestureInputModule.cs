/*
 * Process runs Unity's normal pointer handling first and then tracks each touch, or the left mouse
 * button when no finger is down, by pointer id in pressedPointers. A press raycasts once and hands
 * its pointer data to one recognizer per gesture type and target object; recognizers are created
 * on first use and kept across frames until they report finished. A release hands that same
 * pointer data back to every live recognizer. The filter is looked up as a component on each
 * access, so the module works with or without one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	/// The input module of the scene's EventSystem: sends Unity's pointer events and feeds every pressed pointer
	/// into the drag, zoom and swipe recognizers of each object under it. Each frame the recognizers recognize, the
	/// gesture filter on this object (if any) picks those that raise their events, the others are discarded.
	/// </summary>
	public class GestureInputModule : StandaloneInputModule
	{
		public override void Process()
		{
			base.Process();
			// Mouse input is fed only while there are no touches.
			if (Input.touchCount > 0)
			{
				for (int i = 0; i < Input.touchCount; i++)
				{
					var touch = Input.GetTouch(i);
					ProcessGesturePointer(touch.fingerId, touch.phase == TouchPhase.Began, touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled);
				}
			}
			else
			{
				ProcessGesturePointer(kMouseLeftId, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
			}

			UpdateRecognizers();
		}

		private void ProcessGesturePointer(int pointerId, bool pressed, bool released)
		{
			PointerEventData pointerEvent;
			if (pressed)
			{
				// create is false, so this reuses the pointer data that base.Process stored for
				// this id instead of making new data.
				GetPointerData(pointerId, out pointerEvent, false);
				pressedPointers[pointerId] = pointerEvent;
				AddToRecognizers(pointerEvent);
			}

			// A release only counts for a pointer seen pressed, and every recognizer gets the same
			// PointerEventData instance that was added on press.
			if (released && pressedPointers.TryGetValue(pointerId, out pointerEvent))
			{
				pressedPointers.Remove(pointerId);
				foreach (var recognizer in recognizers)
				{
					recognizer.ReleaseEventData(pointerEvent);
				}
			}
		}

		private void AddToRecognizers(PointerEventData pointerEvent)
		{
			var added = new List<GestureRecognizer>();
			// A hit on an object with no handler of a given type yields a null target from
			// TargetObjectFunc, which AddToRecognizer skips.
			eventSystem.RaycastAll(pointerEvent, m_RaycastResultCache);
			foreach (var hit in m_RaycastResultCache)
			{
				AddToRecognizer<DragGestureRecognizer>(DragGestureRecognizer.TargetObjectFunc(hit.gameObject), pointerEvent, added);
				AddToRecognizer<ZoomGestureRecognizer>(ZoomGestureRecognizer.TargetObjectFunc(hit.gameObject), pointerEvent, added);
				AddToRecognizer<SwipeGestureRecognizer>(SwipeGestureRecognizer.TargetObjectFunc(hit.gameObject), pointerEvent, added);
			}

			// The result cache is shared with the base module, so it is emptied for its next
			// raycast.
			m_RaycastResultCache.Clear();
		}

		private void AddToRecognizer<T>(GameObject target, PointerEventData pointerEvent, List<GestureRecognizer> added) where T : GestureRecognizer, new()
		{
			if (target == null)
			{
				return;
			}

			// There is one recognizer per type and target: a second finger on the same object
			// joins the existing zoom recognizer, which is how two pointers meet in one zoom.
			var recognizer = recognizers.Find(r => r is T && r.TargetObject == target);
			if (recognizer == null)
			{
				recognizer = new T { TargetObject = target, EventSystem = eventSystem };
				recognizer.Initialize();
				if (Filter != null)
				{
					Filter.Enable(recognizer, target);
				}
				recognizers.Add(recognizer);
			}

			// added stops one press from reaching a recognizer twice when several hits under the
			// pointer resolve to the same handler object.
			if (!added.Contains(recognizer))
			{
				added.Add(recognizer);
				recognizer.AddEventData(pointerEvent);
			}
		}

		private void UpdateRecognizers()
		{
			// The filter is cleared each frame before this frame's recognized gestures are offered
			// to it.
			if (Filter != null)
			{
				Filter.Clear();
			}

			foreach (var recognizer in recognizers)
			{
				recognizer.Recognize();
				if (recognizer.IsRecognized && Filter != null)
				{
					Filter.AddGesture(recognizer);
				}
			}

			// A second pass lets the filter see every recognized gesture before any is decided;
			// each recognizer gets PostStateUpdate whether it fired or not.
			foreach (var recognizer in recognizers)
			{
				if (recognizer.IsRecognized)
				{
					if (Filter == null || Filter.IsRecognized(recognizer))
					{
						recognizer.RaiseEvent();
					}
					else
					{
						recognizer.Discard();
					}
				}

				recognizer.PostStateUpdate();
			}

			// FindAll returns a separate list, so removing from recognizers inside this loop is
			// allowed.
			foreach (var finished in recognizers.FindAll(r => r.IsFinished))
			{
				if (Filter != null)
				{
					Filter.Disable(finished);
				}
				recognizers.Remove(finished);
			}
		}

		private IGestureFilter Filter
		{
			// No caching: a filter component added or removed at runtime is seen on the next
			// access.
			get { return GetComponent<IGestureFilter>(); }
		}

		private readonly List<GestureRecognizer> recognizers = new List<GestureRecognizer>();

		private readonly Dictionary<int, PointerEventData> pressedPointers = new Dictionary<int, PointerEventData>();
	}
}
