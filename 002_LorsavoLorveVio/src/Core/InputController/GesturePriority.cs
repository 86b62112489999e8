/*
 * Component with an inspector-set sort order; SortedGestureFilter reads it for its target object
 * and uses 0 when it is absent.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class GesturePriority : MonoBehaviour
	{
		public int SortOrderPriority
		{
			get { return sortOrder; }
			set { sortOrder = value; }
		}

		[SerializeField]
		private int sortOrder;
	}
}
