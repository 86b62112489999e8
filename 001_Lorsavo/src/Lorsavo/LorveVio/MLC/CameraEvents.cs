/*
 * Event argument types for camera projection, drag and camera pose events. Each one wraps plain
 * values whose setters are internal, so only code in the same assembly can replace them after
 * construction.
 */
using System;

using UnityEngine;

using Lorsavo.LorveVio.Core.InputController;

namespace Lorsavo.LorveVio.MLC
{
	/// <summary>
	/// Arguments passed with projection events
	/// </summary>
	public class CameraProjectionEventArgs : EventArgs
	{
		/// <summary>
		/// The TRS matrix served by event
		/// </summary>
		public Matrix4x4 ProjectionMatrix { get; internal set; }

		public CameraProjectionEventArgs(Matrix4x4 projectionMatrix)
		{
			this.ProjectionMatrix = projectionMatrix;
		}
	}

	/// <summary>
	/// Arguments passed with drag events
	/// </summary>
	public class DragEventArgs : EventArgs
	{
		/// <summary>
		/// Data describing the drag event
		/// </summary>
		public DragEventData DragEventData { get; internal set; }

		/// <summary>
		/// The parameterless form leaves DragEventData at its default, so one instance can be
		/// created up front and filled later, as SceneDragBehaviour does for every drag.
		/// </summary>
		public DragEventArgs() : base() {}

		public DragEventArgs(DragEventData dragData) : base()
		{
			this.DragEventData = dragData;
		}
	}

	/// <summary>
	/// Arguments passed with the camera pose events
	/// </summary>

	public class CameraPoseEventArgs : EventArgs
	{
		/// <summary>
		/// Camera position
		/// </summary>
		public Vector3 Position { get; internal set; }

		/// <summary>
		/// Camera rotation as quaternion
		/// </summary>
		public Quaternion Rotation { get; internal set; }

		/// <summary>
		/// Position and rotation are stored exactly as given; no normalisation is applied.
		/// </summary>
		public CameraPoseEventArgs(Vector3 position, Quaternion rotation)
		{
			this.Position = position;
			this.Rotation = rotation;
		}
	}
}
