/*
 * Extends the target event arguments with a position, a rotation and a flag marking whether the
 * pose is the camera's. Poses are either set directly or aligned to a reference pose through
 * TrackerUtils.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Tracker
{
    public class TrackerTargetUpdateArgs : TrackerTargetEventArgs
    {
        public Vector3 Position { get; internal set; }

        public Quaternion Rotation { get; internal set; }

        public bool IsCameraPose { get; internal set; }

        internal void SetPose(Vector3 position, Quaternion rotation, bool isCameraPose=false)
        {
            this.Position = position;
            this.Rotation = rotation;
            this.IsCameraPose = isCameraPose;
        }

        internal void SetPoseAlignedToRefPose(Vector3 position, Quaternion rotation, BasicTypes.PosRotScale refPose)
        {
            Vector3 newPosition;
            Quaternion newRotation;

            if (refPose == null)
            {
                newPosition = position;
                newRotation = rotation;
            }
            else
            {
                // IsCameraPose is not changed here, so SetPose must already have set it to choose
                // camera or target alignment. Only refPose.Scale.x is used as the scale, and a
                // null refPose keeps the raw pose.
                if (IsCameraPose)
                {
                    TrackerUtils.AlignCameraToWorld(position, rotation, refPose.Pos, refPose.Rot, refPose.Scale.x, out newPosition, out newRotation);
                }
                else
                {
                    TrackerUtils.AlignPoseToWorld(position, rotation, refPose.Pos, refPose.Rot, refPose.Scale.x, out newPosition, out newRotation);
                }
            }

            this.Position = newPosition;
            this.Rotation = newRotation;
        }
    }
}
