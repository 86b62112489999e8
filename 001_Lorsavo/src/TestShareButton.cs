/*
 * Captures a screenshot and passes it to NativeShare.ShareImage; the coroutine field blocks a
 * second run until the first has finished.
 */
using System.Collections;
using System.IO;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

public class TestShareButton : MonoBehaviourWithLogger
{
    private Coroutine coroutine;

    public void ShareScreenShot()
    {
        if (coroutine == null)
        {
            coroutine = StartCoroutine(TakeScreenShotAndShare());
        }
    }

    private IEnumerator TakeScreenShotAndShare()
    {
        string screenShot_path = Path.Combine(Application.persistentDataPath, "screenshot.png");
        // An older file is deleted first, so the wait loop below only finds the new capture.
        if (File.Exists(screenShot_path)) File.Delete(screenShot_path);
        UnityEngine.ScreenCapture.CaptureScreenshot("screenshot.png");

        // The file appears only after later frames, so this polls once per frame for up to 100
        // frames; if it never appears, the path is shared anyway.
        for (int i = 0; i < 100; i++) {
            yield return null;

            if (File.Exists(screenShot_path))
            {
                Log.Debug(string.Format("Created screenshot ({0})", i));
                break;
            }
        }
        
        NativeShare.ShareImage(screenShot_path, string.Empty, "Share with App: "); 

        coroutine = null;
    }
}
