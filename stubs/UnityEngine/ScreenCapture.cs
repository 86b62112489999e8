// Part of the stand-in for the Unity engine. Nothing is rendered, so a capture is a blank PNG of the
// screen size. A relative file name is put under Application.persistentDataPath, as Unity's mobile
// players do (the share flow that captures is a mobile one); the file is written at once.
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            File.WriteAllBytes(path, Png.Blank(Screen.width, Screen.height));
        }
    }
}
