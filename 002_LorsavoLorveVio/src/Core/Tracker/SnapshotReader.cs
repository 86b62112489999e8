/*
 * Loads the snapshot list from the XML file named in SnapshotsConfiguration through an
 * IRepository, and serves snapshots by index. Loading starts in the constructor. The
 * Initialization promise resolves to true once the file is parsed, or rejects on a load or parse
 * failure. Init reloads the file and yields the list directly. Both paths replace the shared
 * snapshots field, which starts as an empty list, so GetNumberOfSnapshots returns 0 until a load
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.Utils;

using UnityEngine;

namespace Lorsavo.LorveVio.Core.Tracker
{
	/// <summary>
	/// Used by the the fake tracker to read snapshots from the persistence.
	/// </summary>
	public class SnapshotReader
	{
		SnapshotsConfiguration config;
		IRepository repository;

		private Snapshots snapshots = new Snapshots();

		/// <Summary>
		/// Reads the snapshots.
		/// </Summary>
		/// <returns>The list of snapshots.</returns>
		public IPromise<List<Snapshot>> Init()
		{
			// If parsing fails, the previously held snapshots are returned unchanged, and the
			// warning logs the whole XML text.
			return repository.LoadText(config.ConfigurationFile, true, true).Catch((err) =>
			{/* handled later */}).Then<List<Snapshot>>((xmlString) =>
			{
				try
				{
					snapshots = XmlUtils.DeserializeFromString<Snapshots>(xmlString);
				}
				catch (Exception e)
				{
					Log.Warn("could not deserialize " + xmlString + ", " + e.ToString());
				}
				return snapshots.snapshots;
			});
		}

		public IPromise<bool> Initialization
		{
			get;
			private set;
		}

		public SnapshotReader(SnapshotsConfiguration config, IRepository repository)
		{
			this.config = config;
            this.repository = repository;

            // Loading starts here so callers can wait on Initialization before reading snapshots
            // by index.
            Initialization = InitializeAsync();
		}

        IPromise<bool> InitializeAsync()
        {
            return Promise<bool>.Create((resolveFunc, rejectFunc) => {
                // This loads with different flags than Init. A load failure logs the file path and
                // rejects the promise with the original error.
                repository.LoadText(config.ConfigurationFile, false, true)
                          .Catch((errorException) =>
                          {
                              Log.Error("Can not load the snapshots: " + config.ConfigurationFile);

                              rejectFunc(errorException);
                          })
                          .OnResolved((snapshotsAsText) =>
                           {
                              try
                              {
                                  snapshots = XmlUtils.DeserializeFromString<Snapshots>(snapshotsAsText);

                                  resolveFunc(true);
                              }
                              catch (Exception exception)
                              {
                                  Log.Warn("Could not deserialize " + snapshotsAsText + ", " + exception.ToString());
                                  rejectFunc(exception);
                              }
                          });
            });
        }

		/// <Summary>
		/// Returns the number of snapshots.
		/// </summary>
		public int GetNumberOfSnapshots()
		{
			return snapshots.snapshots.Count;
		}

		/// <Summary>
		/// Returns the snapshot with the specified index.
		/// </summary>
		/// <param name="i">The specified index, starts with 0.</param>
		public Core.Tracker.Snapshot GetSnapshot(int i)
		{
			// Only indices at or past Count are caught here. With 3 snapshots loaded, i = 3 logs
			// an error and returns null, while i = 2 returns the last snapshot.
			if(i>=snapshots.snapshots.Count)
			{
				Log.Error("SnapshotReader: You want to load snapshot with id = "+i+" but there are only "+snapshots.snapshots.Count+" loaded! Did you create snapshots for the FakeTracker?");
				return null;
			}
			return snapshots.snapshots[i];
		}

        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();
    }
}
