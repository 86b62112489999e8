using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
	public static class ScreenUtils
	{
		/// <summary>
		/// The screen's pixel density per centimeter.
		/// </summary>
		public static float DotsPerCentimeter
		{
			get { return Screen.dpi / 2.54f; }
		}
	}
}
