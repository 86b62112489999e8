/*
 * Mirrors a remote WebDAV folder into a local folder in two stages. Check lists the remote tree,
 * scans the local tree, and stores the difference list with its byte total. Sync reruns Check,
 * empties the temporary cache folder and downloads every non-deleted entry into it through the
 * shared download pool. ApplyUpdate then moves the cached files into the local folder and deletes
 * the entries marked deleted. CheckAsync and SyncAsync run on a worker thread and share one
 * counter, so only one of them runs at a time.
 */
using System;
using System.Threading;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Lorsavo.LorveVio.Core.Utils;
using FileStatEntry = Lorsavo.LorveVio.Core.Utils.FileUtils.FileStatEntry;
using FilePathChangeEntry = Lorsavo.LorveVio.Core.Utils.FileUtils.FilePathChangeEntry;
using ChangeState = Lorsavo.LorveVio.Core.Utils.FileUtils.ChangeState;

namespace Lorsavo.LorveVio.Core.Networking
{
	public class WebDAVSync
	{
		private Uri baseUri;
		private readonly string basePathLocal;
		private readonly string baseTempPath;

		private List<FileStatEntry> sourceFiles;
		private List<FileStatEntry> destFiles;
		/// <summary>
		/// Difference list from the latest Check. Sync downloads from it and ApplyUpdate deletes
		/// from it, so ApplyUpdate acts on whichever Check ran last.
		/// </summary>
		private List<FilePathChangeEntry> filesDiff = new List<FilePathChangeEntry>();

		private DownloadPool dp;
		private long bytesToDownload;

		/// <summary>
		/// Counts running background actions and is changed only through Interlocked. Any value
		/// above zero means a check or sync thread owns the instance.
		/// </summary>
		private int currentActionsActive;
		
		public event EventHandler CheckFinishedEvent;
		public event EventHandler SyncDownloadFinishedEvent;
		public event EventHandler SyncDownloadFailedEvent;
		public event EventHandler SyncMoveFinishedEvent;
		
		public WebDAVSync(Uri webdavUri, string basePathLocal)
		{
			BaseUri = webdavUri;
			this.basePathLocal = basePathLocal;
			dp = new DownloadPool(3, 4096);
			baseTempPath = Application.temporaryCachePath;
		}

		/// <summary>Returns whether the given path lies below the given folder</summary>
		private static bool IsInsideFolder(string baseFolder, string path)
		{
			// Normalises the base to a full path ending in exactly one separator, so a sibling
			// such as "/data2/x" does not match the base "/data". An empty base means the current
			// directory.
			string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string target = Path.GetFullPath(path);
			// For the base "/data", the path "/data/../etc/x" resolves to "/etc/x" and fails. The
			// base itself also fails, because the target must be strictly longer than the root.
			return target.StartsWith(root, StringComparison.Ordinal) && target.Length > root.Length;
		}

		/// <summary>Clears the temporary files directory</summary>
		private void ClearTempFolder()
		{
			// Removes every file and subfolder in the cache folder; the folder itself stays.
			foreach (string file in Directory.GetFiles(baseTempPath))
				File.Delete(file);
			foreach (string dir in Directory.GetDirectories(baseTempPath))
				Directory.Delete(dir, true);
		}

		private void OnCheckFinishedEvent()
		{
			EventHandler handler = CheckFinishedEvent;
			if(handler != null)
				handler(this, EventArgs.Empty);
		}

		private void OnSyncFinishedEvent()
		{
			EventHandler handler = SyncDownloadFinishedEvent;
			if(handler != null)
				handler(this, EventArgs.Empty);
		}

		private void OnSyncFailedEvent()
		{
			EventHandler handler = SyncDownloadFailedEvent;
			if(handler != null)
				handler(this, EventArgs.Empty);
		}

		private void OnSyncMoveFinishedEvent()
		{
			EventHandler handler = SyncMoveFinishedEvent;
			if(handler != null)
				handler(this, EventArgs.Empty);
		}

		public bool Check()
		{
			// The trailing slash makes child URIs resolve below the base folder instead of
			// replacing its last segment. On failure, sourceFiles keeps its old value and no diff
			// is made.
			if (!WebDAVUtils.WebDAVFileListRecursive(new Uri(BaseUri.OriginalString + "/"), ref sourceFiles))
				return false;

			if (!Directory.Exists(basePathLocal))
				Directory.CreateDirectory(basePathLocal);

			destFiles = FileUtils.GetFileStatListLocal(basePathLocal, true);
			filesDiff.Clear();
			
			// CreateDiff fills filesDiff, and its return value is kept as the total bytes to
			// fetch, which ProgressBytesPercent divides by.
			bytesToDownload = FileUtils.CreateDiff(sourceFiles, destFiles, ref filesDiff, string.Empty);
			return true;
		}

		public bool CheckAsync()
		{
			// Incrementing to 1 claims the shared slot. A higher value means another check or sync
			// is running, so the increment is undone and false is returned.
			if (Interlocked.Increment(ref currentActionsActive) == 1)
			{
				Thread thrCheck = new Thread(() => {
					try
					{ 
						// The events fire on this worker thread, so their handlers run off Unity's
						// main thread.
						if (!Check())
							OnSyncFailedEvent();
						else
							OnCheckFinishedEvent();
					}
					catch(Exception e)
					{
						Debug.LogError("CheckAsync: " + e);
					}
					// This runs after the catch as well, so an exception still frees the slot.
					Interlocked.Decrement(ref currentActionsActive);
				});
				
				thrCheck.Start();
				return true;
			}
			else
			{
				Interlocked.Decrement(ref currentActionsActive);
				return false;
			}
		}

		/// <summary>
		/// Gets the amout of changed files during last check.
		/// </summary>
		/// <value>The changed file count.</value>
		public int ChangedFileCount
		{
			get
			{
				return filesDiff.Count;
			}
		}

		/// <summary>
		/// Gets a copy of the last changed files that have been detected 
		/// during last Check.
		/// </summary>
		/// <value>The changed files.</value>
		public FilePathChangeEntry[] ChangedFiles
		{
			get
			{
				return filesDiff.ToArray();
			}
		}

		/// <summary>
		/// Syncs this instance.
		/// </summary>
		public bool Sync()
		{
			// Rerunning Check means the download list reflects the server at this moment, not an
			// earlier CheckAsync.
			if (!Check())
				return false;			

			//first clear temporary download folder
			ClearTempFolder();

			if (filesDiff.Count > 0)
			{
				int queued = 0;
				for (int c = 0; c < filesDiff.Count; c++)
				{
					string path = string.Empty + filesDiff[c].path;

					// Deleted entries are not fetched; ApplyUpdate removes them locally instead.
					if (filesDiff[c].changeState != ChangeState.Deleted)
					{
						string pathTemp = System.IO.Path.Combine(baseTempPath, path);							
						// Both the cache target and the final local target are checked, because
						// ApplyUpdate later moves the cached file into the local folder. An entry
						// that escapes either folder is skipped.
						if (!IsInsideFolder(baseTempPath, pathTemp) || !IsInsideFolder(basePathLocal, System.IO.Path.Combine(basePathLocal, path)))
						{
							Debug.LogWarning("Skipped file outside of target folder: " + path);
							continue;
						}
						// The base gets the trailing slash Check lists it with, and backslashes
						// become forward slashes, so relative paths resolve as URL segments below
						// baseUri.
						Uri uri = new Uri(new Uri(baseUri.OriginalString.TrimEnd('/') + "/"), path.Replace('\\', '/'));
						
						Debug.Log("Added file to download: {0}" + uri + " ----  " + path + " ; " + filesDiff[c].changeState);
						dp.AddDownload(uri, pathTemp, null);
						queued++;
					}
				}

				dp.Start();
				// Blocks this thread until the pool reports all queued downloads done, then the
				// pool is stopped.
				dp.WaitAll();
				dp.Stop();
				// A file that could not be downloaded fails the sync, so it is not applied as done.
				if (dp.FinishedFiles < queued)
					return false;
			}
			return true;
		}
		
		public bool SyncAsync()
		{
			if (Interlocked.Increment(ref currentActionsActive) == 1)
			{
				Thread thrSync = new Thread(() =>
				{
					try
					{
						if (!Sync())
						{
							OnSyncFailedEvent();
							// A failed Sync clears the cache, so a later ApplyUpdate moves nothing
							// from this attempt.
							ClearTempFolder();
						}
						else
							OnSyncFinishedEvent();
					}
					catch(Exception e)
					{
						Debug.LogError("SyncAsync: " + e);
					}
					Debug.Log("Sync finished");
					Interlocked.Decrement(ref currentActionsActive);
				});
				
				thrSync.Start();
				return true;
			}
			else
			{
				Interlocked.Decrement(ref currentActionsActive);
				return false;
			}
		}
		
		/// <summary>Applies the last update.</summary>
		public void ApplyUpdate()
		{
			Debug.Log("ApplyUpdate() start");

			// Meant to follow a finished Sync. Files are moved first, then the cache is emptied,
			// then deletions are applied.
			string[] movedFiles = FileUtils.MoveFiles(baseTempPath, basePathLocal);
			ClearTempFolder();

			foreach (string file in movedFiles)
				Debug.Log(string.Format(" - Moved {0} to {1}", file, basePathLocal));

			foreach (FilePathChangeEntry entry in filesDiff)
			{
				if (entry.changeState == ChangeState.Deleted)
				{
					var fullPath = System.IO.Path.Combine(basePathLocal, entry.path);
					if (!IsInsideFolder(basePathLocal, fullPath))
					{
						Debug.LogWarning(" - skipped path outside of target folder " + fullPath);
						continue;
					}
					// An entry may name a folder or a file, so both checks run. A deleted folder
					// is removed together with all its contents.
					if (Directory.Exists(fullPath))
					{
						Debug.Log(" - deleted dir " + fullPath);
						Directory.Delete(fullPath, true);
					}
					if (File.Exists(fullPath))
					{
						Debug.Log(" - deleted file " + fullPath);
						File.Delete(fullPath);
					}
				}
			}

			Debug.Log("ApplyUpdate() finished");
		}

		public void Stop()
		{
			if (dp != null)
				dp.Stop();
		}

		public bool Active
		{
			get
			{ 
				return dp.Active;
			}
		}

		public long ProgressBytes
		{
			get
			{
				return dp.GetProgressBytes();
			}
		}

		public long BytesToDownload
		{
			get
			{
				return bytesToDownload;
			}
		}

		public float ProgressBytesPercent
		{
			get
			{
				// Gives the downloaded share of the total; for example, 2048 of 8192 bytes gives
				// 0.25.
				return (float)((double)ProgressBytes / BytesToDownload);
			}
		}

		public long FinishedFiles
		{
			get
			{
				return dp.FinishedFiles;
			}
		}

		public long Throughput
		{
			get
			{
				return this.dp.Throughput;
			}
		}

		public Uri BaseUri
		{
			get
			{
				return baseUri;
			}
			set
			{
				baseUri = value;
				Debug.Log("changed BaseUri to " + baseUri);
			}
		}
	}
}
