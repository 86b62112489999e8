/*
 * Reads entries from archive packages named inside resource ids and returns them as text,
 * textures, sprites, raw streams or a list of entry names. Each public loader splits the id into
 * an archive id and an inner path, then asks LoadZipStream for the archive. LoadZipStream keeps
 * one archive open in zipFile, keyed by currentZipFileId, and reuses it while calls keep naming
 * the same archive. Asking for a different archive closes the one held before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Repository {
  /// <summary>
  /// Holds at most one open archive at a time, so calls that alternate between archives reopen them
  /// from the repository each time.
  /// </summary>
  public class ZipResourceReader {
    private readonly IRepository repository;

    private ZipFile zipFile;
    private string currentZipFileId;

    public ZipResourceReader(IRepository repository) {
      this.repository = repository;
    }

    /// <summary>
    /// True only when the marker sits after position 0 and does not end the id.
    /// </summary>
    public static bool IsZipResource(string resourceId) {
      return GetZipIndexOfResourceId(resourceId) > 0;
    }

    /// <summary>
    /// Releases the held archive if the object is collected without CloseZipFile being called
    /// first.
    /// </summary>
    ~ZipResourceReader() {
      CloseZipFile();
    }

    public void CloseZipFile() {
      if (zipFile == null) return;

      zipFile.Close();
      zipFile = null;
      currentZipFileId = null;
    }

    /// <summary>
    /// Returns an empty list when the archive can't be loaded.
    /// </summary>
    public List<string> ListContent(string zipFileId) {
      bool loaded = LoadZipStream(zipFileId);
      if (!loaded) {
        return new List<string>();
      }

      var list = new List<string>();
      foreach (ZipEntry item in zipFile) {
        list.Add(item.Name);
      }
      return list;
    }

    /// <summary>
    /// Decodes the entry as UTF-8. Returns null for a malformed id, an archive that can't be loaded
    /// or an absent entry.
    /// </summary>
    public string LoadText(string resourceId) {
      string zipFileId;
      string zipContentId;
      var entry = LoadZipEntry(resourceId, out zipFileId, out zipContentId);
      if (entry == null) return null;

      string text;
      using (var sr = new StreamReader(zipFile.GetInputStream(entry), Encoding.UTF8)) {
        text = sr.ReadToEnd();
      }
      return text; 
    }

    public Texture LoadTexture(string resourceId) {
      string zipFileId;
      string zipContentId;
      var entry = LoadZipEntry(resourceId, out zipFileId, out zipContentId);
      if (entry == null) return null;

      using (var ms = new MemoryStream()) {
        zipFile.GetInputStream(entry).CopyTo(ms);
        ms.Position = 0;

        Texture2D texture = null;
        // The inner path decides the format: PVR data takes its own decoder, and any other path
        // goes to TextureUtils with its name.
        if (PVRTextureUtil.IsPVRTexture(zipContentId)) {
          texture = PVRTextureUtil.CreateTexture(ms.GetBuffer());
        } else {
          texture = TextureUtils.CreateTexture(zipContentId, ms.GetBuffer());
        }

        return texture;
      }
    }

    public Sprite LoadSprite(string resourceId) {
      string zipFileId;
      string zipContentId;
      var entry = LoadZipEntry(resourceId, out zipFileId, out zipContentId);
      if (entry == null) return null;

      using (var ms = new MemoryStream()) {
        zipFile.GetInputStream(entry).CopyTo(ms);
        ms.Position = 0;

        Sprite sprite = null;
        if (PVRTextureUtil.IsPVRTexture(zipContentId)) {
          sprite = PVRTextureUtil.CreateSprite(ms.GetBuffer());
        } else {
          sprite = TextureUtils.CreateSprite(zipContentId, ms.GetBuffer());
        }

        return sprite;
      }
    }

    /// <summary>
    /// The returned stream reads from the cached archive.
    /// </summary>
    public Stream LoadStream(string resourceId) {
      string zipFileId;
      string zipContentId;
      var entry = LoadZipEntry(resourceId, out zipFileId, out zipContentId);
      if (entry == null) return null;

      return zipFile.GetInputStream(entry);
    }

    /// <summary>
    /// Example: for "a/b.zip/x.png" the marker is at 3. zipFileId is "a/b.zip" (7 chars), and the
    /// content starts at 8 with length 13 − 7 − 1 = 5, giving "x.png". The single character after
    /// the marker is skipped as a separator.
    /// </summary>
    private bool ExtractResourceId(string resourceId, out string zipFileId, out string zipContentId) {
      zipFileId = null;
      zipContentId = null;

      if (string.IsNullOrEmpty(resourceId)) return false;

      int zipIndex = GetZipIndexOfResourceId(resourceId);
      if (zipIndex < 0) return false;

      zipFileId = resourceId.Substring(0, zipIndex + 4);
      zipContentId = resourceId.Substring(zipIndex + 5, resourceId.Length - zipFileId.Length - 1);
      return true;
    }

    /// <summary>
    /// Before opening a new archive, the old one is cleared. If the repository then returns no
    /// stream, nothing stays cached and false is returned.
    /// </summary>
    private bool LoadZipStream(string zipFileId) {
      if (zipFileId == currentZipFileId)
        return true;

      if (zipFile != null) {
        zipFile.Close();
        zipFile = null;
        currentZipFileId = null;
      }

      var stream = repository.LoadStream(zipFileId, ResourceType.Any);
      if (stream == null) return false;

      // The archive is opened first: a stream that is no archive throws (ZipFile closes it) and
      // leaves nothing cached.
      zipFile = new ZipFile(stream);
      currentZipFileId = zipFileId;

      return true;
    }

    private ZipEntry LoadZipEntry(string resourceId, out string zipFileId, out string zipContentId) {
      if (!ExtractResourceId(resourceId, out zipFileId, out zipContentId)) {
        return null;
      }
      bool loaded = LoadZipStream(zipFileId);
      if (!loaded) {
        return null;
      }

      return zipFile.GetEntry(zipContentId);
    }

    private static int GetZipIndexOfResourceId(string resourceId) {
      if (string.IsNullOrEmpty(resourceId)) return -1;

      // ".mls" is searched only when ".zip" appears nowhere, and the first occurrence wins.
      int zipIndex = resourceId.IndexOf(".zip");
      if (zipIndex == -1)
        zipIndex = resourceId.IndexOf(".mls");
      if (zipIndex == -1) return -1;

      // it can't end with .zip
      if (zipIndex + 4 == resourceId.Length) return -1;

      return zipIndex;
    }
  }
}
