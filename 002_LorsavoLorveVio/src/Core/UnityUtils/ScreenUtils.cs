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

		/// <summary>
		/// Whether the orientation is one of the two portrait ones.
		/// </summary>
		public static bool IsPortrait(ScreenOrientation orientation)
		{
			return orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown;
		}
	}
}
