using Lorsavo.LorveVio.Core;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ScreenSpaceZooming
{
    /// <summary>
    /// Zooms into the screen: ZoomRect is the part of the camera frame shown, in normalised texture
    /// coordinates (the whole frame when not zoomed).
    /// </summary>
    public class ScreenSpaceZoom : Module
    {
        public Rect ZoomRect { get; private set; } = new Rect(0f, 0f, 1f, 1f);
    }
}
