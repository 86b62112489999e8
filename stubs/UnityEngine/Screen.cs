// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    // A desktop screen whose size the host sets (Host.SetScreenSize); 1024x768 by default.
    public static class Screen
    {
        static int screenWidth, screenHeight;
        static ScreenOrientation currentOrientation;

        static Screen() { Reset(); }

        internal static void Reset()
        {
            screenWidth = 1024;
            screenHeight = 768;
            dpi = 96f;
            currentOrientation = ScreenOrientation.LandscapeLeft;
            autorotateToPortrait = autorotateToPortraitUpsideDown = true;
            autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
            fullScreen = false;
            sleepTimeout = SleepTimeout.SystemSetting;
        }

        internal static void SetSize(int width, int height) { screenWidth = width; screenHeight = height; }

        public static int width { get { return screenWidth; } }
        public static int height { get { return screenHeight; } }
        public static float dpi { get; private set; }
        public static Resolution currentResolution
        {
            get { return new Resolution { width = screenWidth, height = screenHeight, refreshRate = 60 }; }
        }
        // As in Unity, the getter reports the current orientation; setting AutoRotation only allows rotation
        // (this desktop screen never turns), a real orientation turns the screen to it.
        public static ScreenOrientation orientation
        {
            get { return currentOrientation; }
            set { if (value >= ScreenOrientation.Portrait && value <= ScreenOrientation.LandscapeRight) currentOrientation = value; }
        }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            screenWidth = width;
            screenHeight = height;
            fullScreen = fullscreen;
        }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen);
        }
    }
}
