/*
 * Turns one Vuforia trackable's status changes into found and lost events. Initialize fills the
 * shared event args with the target's name and registers this object as the handler. Vuforia then
 * calls OnTrackableStateChanged. On a lost-to-found change it reads any VuMark instance data and
 * raises TargetFoundEvent. On a found-to-lost change it raises TargetLostEvent and then clears the
 * data. Deinitialize unregisters the handler and destroys the trackable's behaviours.
 */
using System;

using Vuforia;

using Lorsavo.LorveVio.Core.Logger;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Tracker
{
	public class VuforiaTrackable : ITrackableEventHandler
	{
		#region Static Members

		private static readonly ILogger Log = LoggerFactory.GetLogger<VuforiaTracker>();

		/// <summary>
		/// An event fires only when the status crosses between this set and the lost set, so
		/// TRACKED to EXTENDED_TRACKED raises nothing.
		/// </summary>
		private static readonly List<TrackableBehaviour.Status> targetFoundStatus = new List<TrackableBehaviour.Status>
		{
			TrackableBehaviour.Status.DETECTED,
			TrackableBehaviour.Status.TRACKED,
			TrackableBehaviour.Status.EXTENDED_TRACKED,
		};

		private static readonly List<TrackableBehaviour.Status> targetLostStatus = new List<TrackableBehaviour.Status>
		{
			TrackableBehaviour.Status.NO_POSE,
			TrackableBehaviour.Status.LIMITED,
			TrackableBehaviour.Status.UNKNOWN,
			TrackableBehaviour.Status.UNDEFINED,
		};

		#endregion

		#region Fields

		private TrackableBehaviour trackableBehaviour;

		/// <summary>
		/// One args object is reused for every event, so a handler that keeps it will see Data
		/// change on later transitions.
		/// </summary>
		private TrackerTargetEventArgs trackerTargetEventArgs;

		#endregion

		#region Constructors

		public VuforiaTrackable(TrackableBehaviour trackableBehaviour)
		{
			this.trackableBehaviour = trackableBehaviour;
			this.trackerTargetEventArgs = new TrackerTargetEventArgs();
		}

		#endregion

		#region Events

		public event EventHandler<TrackerTargetEventArgs> TargetFoundEvent;

		public event EventHandler<TrackerTargetEventArgs> TargetLostEvent;

		#endregion

		#region Properties

		public string Id
		{
			get { return this.trackableBehaviour.Trackable.Name; }
		}

		public string Name
		{
			get { return this.trackableBehaviour.Trackable.Name; }
		}

		public TargetData Data
		{
			get { return this.trackerTargetEventArgs.Data; }
		}

		public TrackableBehaviour TrackableBehaviour
		{
			get { return this.trackableBehaviour; }
		}

		#endregion

		#region Public Methods

		public void Initialize()
		{
			this.trackerTargetEventArgs.TargetId = this.Id;
			this.trackerTargetEventArgs.TargetName = this.Name;
			this.trackerTargetEventArgs.Data = null;

			this.trackableBehaviour.RegisterTrackableEventHandler(this);
		}

		public void Deinitialize()
		{
			VuforiaTrackable.Log.InfoFormat("Deinitializie Vuforia Trackable {0}", this.trackableBehaviour != null ? this.trackableBehaviour.Trackable.Name : null);
			if (this.trackableBehaviour != null)
			{
				// The handler is unregistered before the behaviours are destroyed, so no status
				// callbacks reach this object during teardown.
				this.trackableBehaviour.UnregisterTrackableEventHandler(this);

				// Destroy any trackables behaviours (e.g. ImageTargetBehaviour) for this trackable:
				TrackerManager.Instance.GetStateManager().DestroyTrackableBehavioursForTrackable(this.trackableBehaviour.Trackable, true);
			}
			else
			{
				VuforiaTrackable.Log.Warn("Trackable Behaviour already destroyed before unregistering event handler");
			}
		}

		public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
		{
			if (VuforiaTrackable.targetFoundStatus.Contains(previousStatus) && VuforiaTrackable.targetLostStatus.Contains(newStatus))
			{
				this.OnTargetLost();
				// The data is cleared only after the lost event, so lost handlers still see the
				// data that came with the find.
				this.trackerTargetEventArgs.Data = null;
			}
			else if (VuforiaTrackable.targetLostStatus.Contains(previousStatus) && VuforiaTrackable.targetFoundStatus.Contains(newStatus))
			{
				TargetData data = null;
				// Only VuMark behaviours carry instance data, so other targets are reported as
				// found with null Data.
				if (this.trackableBehaviour is VuMarkBehaviour)
				{
					VuMarkBehaviour vuMarkBehaviour = this.trackableBehaviour as VuMarkBehaviour;
					if (vuMarkBehaviour.VuMarkTarget != null)
					{
						InstanceId instanceId = vuMarkBehaviour.VuMarkTarget.InstanceId;
						// Any data type not handled below leaves data null.
						switch (instanceId.DataType)
						{
							case InstanceIdType.BYTES:
								data = new TargetData(instanceId.Buffer);
								break;

							case InstanceIdType.NUMERIC:
								data = new TargetData(instanceId.NumericValue);
								break;

							case InstanceIdType.STRING:
								data = new TargetData(instanceId.StringValue);
								break;
						}
					}
				}

				// The data is stored before the event is raised, so found handlers read this
				// marker's value.
				this.trackerTargetEventArgs.Data = data;
				this.OnTargetFound();
			}
		}

		#endregion

		#region Event Triggers

		private void OnTargetFound()
		{
			if (this.TargetFoundEvent != null)
			{
				this.TargetFoundEvent(this, this.trackerTargetEventArgs);
			}
		}

		private void OnTargetLost()
		{
			if (this.TargetLostEvent != null)
			{
				this.TargetLostEvent(this, this.trackerTargetEventArgs);
			}
		}

		#endregion
	}
}
