/*
 * Holds one serialized action slot for each kind of action, plus the chosen action type, and hands
 * Invoke on to the slot that matches that type. A dictionary built on first use maps each
 * ActionType to its slot. GetActionEvent returns a slot only when asked for the configured type,
 * cast to the caller's type, or null if the cast fails.
 */
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Experience.FocusManagement;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Lorsavo.LorveVio.Core.Events
{
	[Serializable]
	public class GenericActionEvent : IActionEvent
	{
		public ActionType ActionType
		{
			get { return actionType; }
		}

		private Dictionary<ActionType, IActionEvent> ActionEvents
		{
			get
			{
				// The map is built once and then reused, and it keeps the slot references read at
				// that moment, so a slot field reassigned afterwards is not seen through it.
				if (actionEventsInternal == null)
				{
					actionEventsInternal = new Dictionary<ActionType, IActionEvent>
					{
						{ ActionType.DebugAction, debugAction },
						{ ActionType.ChangeState, changeStateAction },
						{ ActionType.FocusPoint, focusPointAction },
						{ ActionType.OpenHotspot, hotspotOpenerAction },
						{ ActionType.ToggleButtonGroup, toggleButtonGroupAction },
						{ ActionType.UnityEvent, unityEventAction },
						{ ActionType.WebViewAction, webViewAction },
					};
				}

				return actionEventsInternal;
			}
		}

		public T GetActionEvent<T>(ActionType actionType) where T : class, IActionEvent
		{
			// Asking for any type other than the configured one yields null, even if that slot is
			// filled.
			if (actionType != this.actionType)
			{
				return null;
			}

			IActionEvent actionEvent;
			ActionEvents.TryGetValue(actionType, out actionEvent);
			return actionEvent as T;
		}

		public void Invoke()
		{
			IActionEvent actionEvent;
			ActionEvents.TryGetValue(actionType, out actionEvent);
			// A type with no key in the map, or an empty slot, is logged as an error instead of
			// throwing.
			if (actionEvent != null)
			{
				actionEvent.Invoke();
			}
			else
			{
				Log.Error("Can not find an action-event for the action-type: " + actionType);
			}
		}

		[SerializeField]
		private ActionType actionType;

		[SerializeField]
		private DebugActionEvent debugAction;

		[SerializeField]
		private ChangeStateAction changeStateAction;

		[SerializeField]
		private FocusPointAction focusPointAction;

		[SerializeField]
		private OpenHotspotAction hotspotOpenerAction;

		[SerializeField]
		private ButtonGroupAction toggleButtonGroupAction;

		[SerializeField]
		UnityEventAction unityEventAction;

		[SerializeField]
		WebViewAction webViewAction;

		private Dictionary<ActionType, IActionEvent> actionEventsInternal;

		static readonly Core.Logger.ILogger Log = LoggerFactory.GetLoggerForClass();
	}
}
