/*
 * Describes one recorded snapshot for XML serialization: the image path, target id and name,
 * tracker pose, projection matrix and screen orientation. The matrix and the orientation are
 * stored in plain attribute fields. They are exposed through the XmlIgnore properties ProjMat and
 * ScreenOrientation, which convert on each access.
 */
using Lorsavo.LorveVio.Core.BasicTypes;
using System;
using System.Globalization;
using System.Xml.Serialization;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Tracker
{
    [XmlRoot("Snapshot")]
    public class Snapshot
    {
        [XmlAttribute("image")]
        public string Image;

        [XmlAttribute("targetid")]
        public string TargetId;

        [XmlAttribute("targetName")]
        public string TargetName;

        [XmlElement("TrackerPose")]
        public PosRot TrackerPose;

        [XmlAttribute("projmat")]
        public string __ProjMatStr;

        /// <summary>
        /// This keeps its LandscapeLeft default when the attribute is absent from the XML.
        /// </summary>
        [XmlAttribute("screenOrientation")]
        public Int32 __ScreenOrientation = (Int32)ScreenOrientation.LandscapeLeft;

        [XmlIgnore]
        public Matrix4x4 ProjMat
        {
            get
            {
                Matrix4x4 result = new Matrix4x4();
                // The string is parsed as 16 space-separated values in row-major order: j runs
                // from 0 to 15 while i picks the row and k the column. For example, "1 0 0 0 0 1 0
                // 0 0 0 1 0 0 0 0 1" yields the identity matrix. A null string, or fewer than 16
                // values, makes this getter throw.
                var values = __ProjMatStr.Split(' ');

                // XmlSerializer does not serialze a mulitdimensional arrays or Matrix4x4, therefore we need to map values manually into a Matrix4x4
                for (int i = 0, j = 0; i < 4; ++i)
                {
                    for (int k = 0; k < 4; ++k)
                    {
                        result[i, k] = Single.Parse(values[j], CultureInfo.InvariantCulture);
                        j++;
                    }
                }

                return result;
            }
            set
            {
                // The values are written with the invariant culture so the decimal separator is
                // always a period, matching what the getter parses whatever the device locale.
                __ProjMatStr = String.Format(CultureInfo.InvariantCulture,
                    "{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12} {13} {14} {15}",
                    value[0, 0], value[0, 1], value[0, 2], value[0, 3],
                    value[1, 0], value[1, 1], value[1, 2], value[1, 3],
                    value[2, 0], value[2, 1], value[2, 2], value[2, 3],
                    value[3, 0], value[3, 1], value[3, 2], value[3, 3]);
            }
        }

        [XmlIgnore]
        public ScreenOrientation ScreenOrientation
        {
            get
            {
                return (ScreenOrientation)__ScreenOrientation;
            }
            set
            {
                __ScreenOrientation = (Int32)value;
            }
        }
    }
}
