/*
 * PhysicsRaycaster whose sortOrderPriority comes from an inspector-set integer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class SortedPhysicsRaycaster : PhysicsRaycaster
	{
		public override int sortOrderPriority
		{
			get { return sortOrder; }
		}

		[SerializeField]
		private int sortOrder;
	}
}
