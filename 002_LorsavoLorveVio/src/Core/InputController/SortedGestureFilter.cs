/*
 * Lets only the gestures whose target has the highest GesturePriority sort order be recognized.
 * Enable records each recognizer's order, or 0 without the component. AddGesture raises the
 * running maximum for a round, and IsRecognized accepts recognizers whose order equals that
 * maximum. Clear resets the maximum to 0 for the next round, and Disable forgets the recognizer.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	/// Represents a gesture filter that filters gestures based on its sort-order priority values.
	/// </summary>
	public class SortedGestureFilter : MonoBehaviourWithLogger, IGestureFilter
	{
		public SortedGestureFilter()
		{
			gestureSortOrders = new Dictionary<IGestureRecognizer, int>();
		}

		public void Enable(IGestureRecognizer gesture, GameObject targetObject)
		{
			var gesturePriority = targetObject.GetComponent<GesturePriority>();
			var sortOrder = gesturePriority != null ? gesturePriority.SortOrderPriority : 0;
			// Dictionary.Add throws if the same recognizer is enabled again without Disable in
			// between.
			gestureSortOrders.Add(gesture, sortOrder);
		}

		public void Disable(IGestureRecognizer gesture)
		{
			gestureSortOrders.Remove(gesture);
		}

		public void AddGesture(IGestureRecognizer gesture)
		{
			maxSortOrder = Mathf.Max(maxSortOrder, GetSortOrder(gesture));
		}

		public bool IsRecognized(GestureRecognizer gesture)
		{
			return (GetSortOrder(gesture) == maxSortOrder);
		}

		public void Clear()
		{
			maxSortOrder = 0;
		}

		private int GetSortOrder(IGestureRecognizer gesture)
		{
			return gestureSortOrders.GetValueOrDefault(gesture, 0);
		}

		private int maxSortOrder;

		private Dictionary<IGestureRecognizer, int> gestureSortOrders;
	}
}
