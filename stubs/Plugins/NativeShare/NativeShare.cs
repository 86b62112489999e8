// Stand-in for the NativeShare plug-in (the mobile share sheet). A desktop player has no share
// sheet: ShareImage logs what it would offer, and an error if the image file is missing.
using System.IO;
using UnityEngine;

public static class NativeShare
{
    public static void ShareImage(string path, string subject, string text)
    {
        if (!File.Exists(path))
        {
            Debug.LogError("NativeShare: no image at " + path);
            return;
        }
        Debug.Log("NativeShare: share " + path + " subject '" + subject + "' text '" + text + "'");
    }
}
