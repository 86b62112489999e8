// Part of the stand-in for the TouchScript plug-in: the touch manager's screen density.
using UnityEngine;

namespace TouchScript
{
    public sealed class TouchManager
    {
        public const float CM_TO_INCH = 0.393700787f;

        static readonly TouchManager instance = new TouchManager();

        public static TouchManager Instance { get { return instance; } }

        public float DotsPerCentimeter { get { return CM_TO_INCH * Screen.dpi; } }
    }
}
