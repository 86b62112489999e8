/*
 * Holds a position and rotation without scale, copies them to and from a Unity Transform in local
 * or world space, interpolates between two poses and serializes itself as XML. The XML form is two
 * child elements, pos and rot, each with invariant-culture x, y and z attributes. The rotation is
 * stored as Euler angles in degrees and rebuilt with Quaternion.Euler on read. Unity can also
 * serialize both fields directly through the Serializable and SerializeField attributes.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.BasicTypes
{
    /// <summary>
    /// Position + rotation (a.k.a. pose) of an object (without scale)
    /// </summary>
    [Serializable]
    public class PosRot : IXmlSerializable
    {
        [SerializeField]
        public Vector3 Pos;

        [SerializeField]
        public Quaternion Rot;

        public PosRot()
        {
            this.Pos = Vector3.zero;
            this.Rot = Quaternion.identity;
        }

        /// <summary>
        /// Snapshot of the transform at construction; Vector3 and Quaternion are structs, so later
        /// changes to the transform are not reflected here.
        /// </summary>
        public PosRot(Transform t, CoordRef reference)
        {
            this.GetFromTransform(t, reference);
        }

        public PosRot(PosRot o)
        {
            this.Pos = o.Pos;
            this.Rot = o.Rot;
        }

        /// <summary>
        /// Drops the scale of a PosRotScale; PosRotScale's implicit conversion to PosRot goes
        /// through this constructor.
        /// </summary>
        public PosRot(PosRotScale o)
        {
            this.Pos = o.Pos;
            this.Rot = o.Rot;
        }

        /// <summary>
        /// Only CoordRef.Local reads local values; any other CoordRef value reads world position
        /// and rotation.
        /// </summary>
        public void GetFromTransform(Transform t, CoordRef refsys)
        {
            if (refsys == CoordRef.Local)
            {
                this.Pos = t.localPosition;
                this.Rot = t.localRotation;
            }
            else
            {
                this.Pos = t.position;
                this.Rot = t.rotation;
            }
        }

        /// <summary>
        /// Same space rule as GetFromTransform; in world space Unity derives the local values from
        /// the parent transform.
        /// </summary>
        public void SetInTransform(Transform t, CoordRef refsys)
        {
            if (refsys == CoordRef.Local)
            {
                t.localPosition = this.Pos;
                t.localRotation = this.Rot;
            }
            else
            {
                t.position = this.Pos;
                t.rotation = this.Rot;
            }
        }

        /// <summary>
        /// Position is linearly interpolated and rotation spherically, both clamping t to 0..1;
        /// e.g. t = 0.5 between positions (0,0,0) and (2,0,4) gives (1,0,2).
        /// </summary>
        public static PosRot Lerp(PosRot from, PosRot to, float t)
        {
            var r = new PosRot();
            r.Pos = Vector3.Lerp(from.Pos, to.Pos, t);
            r.Rot = Quaternion.Slerp(from.Rot, to.Rot, t);
            return r;
        }

        public override string ToString()
        {
            return string.Format("pos: {0}, rot: {1}", Pos, Rot.eulerAngles);
        }

        /// <summary>
        /// One shared instance with public fields; assigning to its fields changes Default for
        /// every other reader.
        /// </summary>
        public static readonly PosRot Default = new PosRot();

        #region IXmlSerializable
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// An empty element leaves the current values in place and is skipped as a whole.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                // Walks child nodes until the wrapper's end tag; unknown elements are skipped, and
                // a missing x, y or z attribute on pos or rot makes Single.Parse throw.
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        float x, y, z;
                        if (reader.Name == "pos")
                        {
                            x = Single.Parse(reader.GetAttribute("x"), CultureInfo.InvariantCulture);
                            y = Single.Parse(reader.GetAttribute("y"), CultureInfo.InvariantCulture);
                            z = Single.Parse(reader.GetAttribute("z"), CultureInfo.InvariantCulture);
                            this.Pos = new Vector3(x, y, z);
                        }
                        else if (reader.Name == "rot")
                        {
                            x = Single.Parse(reader.GetAttribute("x"), CultureInfo.InvariantCulture);
                            y = Single.Parse(reader.GetAttribute("y"), CultureInfo.InvariantCulture);
                            z = Single.Parse(reader.GetAttribute("z"), CultureInfo.InvariantCulture);
                            // Angles are in degrees; e.g. x=0, y=90, z=0 is a quarter turn around
                            // the Y axis.
                            this.Rot = Quaternion.Euler(x, y, z);
                        }
                        // Skip moves past the whole child element, so the loop continues at the
                        // next sibling.
                        reader.Skip();
                    }
                    else
                    {
                        reader.Read();
                    }
                }
                reader.ReadEndElement();
            }
            else
            {
                reader.Skip();
            }
        }

        /// <summary>
        /// Writes only the child elements; with IXmlSerializable the enclosing element is written
        /// by the caller.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("pos");
            writer.WriteAttributeString("x", Pos.x.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("y", Pos.y.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("z", Pos.z.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            writer.WriteStartElement("rot");
            // eulerAngles returns values in 0..360, so a rotation read as -90 is written back as
            // 270, which is the same rotation.
            writer.WriteAttributeString("x", Rot.eulerAngles.x.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("y", Rot.eulerAngles.y.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("z", Rot.eulerAngles.z.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }
        #endregion
    };
}
