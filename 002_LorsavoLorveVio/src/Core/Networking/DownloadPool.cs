/*
 * Downloads queued files with HTTP GET on a number of worker threads. Start resets the counters and
 * starts the workers, WaitAll blocks until the queue is done, Stop drops what is still queued and
 * waits for the workers. Each file is written to its local path, whose folders are created; the
 * optional callback gets the local path when that file is done. A failed file is logged and
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace Lorsavo.LorveVio.Core.Networking
{
	public class DownloadPool
	{
		private readonly int workerCount;
		private readonly int bufferSize;
		private readonly Queue<Download> queue = new Queue<Download>();
		private readonly List<Thread> workers = new List<Thread>();
		private readonly Stopwatch watch = new Stopwatch();
		private long progressBytes;
		private long finishedFiles;
		private int activeWorkers;

		private class Download
		{
			public Uri Uri;
			public string LocalFilePath;
			public Action<string> FinishedCallback;
		}

		public DownloadPool(int workerCount, int bufferSize)
		{
			this.workerCount = workerCount;
			this.bufferSize = bufferSize;
		}

		public void AddDownload(Uri uri, string localFilePath, Action<string> finishedCallback)
		{
			lock (queue)
			{
				queue.Enqueue(new Download { Uri = uri, LocalFilePath = localFilePath, FinishedCallback = finishedCallback });
			}
		}

		public void Start()
		{
			progressBytes = 0;
			finishedFiles = 0;
			watch.Reset();
			watch.Start();
			workers.Clear();
			for (int i = 0; i < workerCount; i++)
			{
				var worker = new Thread(Work);
				Interlocked.Increment(ref activeWorkers);
				workers.Add(worker);
				worker.Start();
			}
		}

		public void WaitAll()
		{
			foreach (var worker in workers.ToArray())
				worker.Join();
		}

		public void Stop()
		{
			lock (queue)
			{
				queue.Clear();
			}
			WaitAll();
			watch.Stop();
		}

		public bool Active
		{
			get { return activeWorkers > 0; }
		}

		public long GetProgressBytes()
		{
			return Interlocked.Read(ref progressBytes);
		}

		public long FinishedFiles
		{
			get { return Interlocked.Read(ref finishedFiles); }
		}

		/// <summary>Bytes per second since Start.</summary>
		public long Throughput
		{
			get
			{
				double seconds = watch.Elapsed.TotalSeconds;
				return seconds > 0 ? (long)(GetProgressBytes() / seconds) : 0;
			}
		}

		private void Work()
		{
			var buffer = new byte[bufferSize];
			while (true)
			{
				Download download;
				lock (queue)
				{
					if (queue.Count == 0)
						break;
					download = queue.Dequeue();
				}
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(download.LocalFilePath));
					using (var response = WebRequest.Create(download.Uri).GetResponse())
					using (var input = response.GetResponseStream())
					using (var output = File.Create(download.LocalFilePath))
					{
						int read;
						while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
						{
							output.Write(buffer, 0, read);
							Interlocked.Add(ref progressBytes, read);
						}
					}
					Interlocked.Increment(ref finishedFiles);
					if (download.FinishedCallback != null)
						download.FinishedCallback(download.LocalFilePath);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError("Download failed: " + download.Uri + ", " + e.Message);
				}
			}
			Interlocked.Decrement(ref activeWorkers);
		}
	}
}
