/*
 * GraphicRaycaster whose sortOrderPriority, which the EventSystem uses to rank hits across
 * raycasters, comes from an inspector-set integer.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	/// A sortable GraphicRaycaster.
	/// </summary>
	public class SortedGraphicRaycaster : GraphicRaycaster
	{
		public override int sortOrderPriority
		{
			get { return sortOrder; }
		}

		[SerializeField]
		private int sortOrder;
	}
}
