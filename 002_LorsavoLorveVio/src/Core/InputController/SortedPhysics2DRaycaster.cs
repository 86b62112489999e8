/*
 * Physics2DRaycaster whose sortOrderPriority comes from an inspector-set integer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class SortedPhysics2DRaycaster : Physics2DRaycaster
	{
		public override int sortOrderPriority
		{
			get { return sortOrder; }
		}

		[SerializeField]
		private int sortOrder;
	}
}
