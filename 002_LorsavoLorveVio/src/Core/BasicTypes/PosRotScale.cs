/*
 * Holds position, rotation and scale, copies them to and from a Unity Transform, interpolates
 * between two poses and serializes itself as XML. The XML form has pos and rot children, as in
 * PosRot, plus a scale child. A scale whose three components are exactly equal is written as a
 * single xyz attribute; otherwise x, y and z are written separately, and reading accepts either
 * form. World space can be read, using lossyScale, but writing scale in world space is refused
 * with an exception. An implicit conversion drops the scale to give a PosRot.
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
    /// Pose of the object with position, rotation and scale.
    /// </summary>
    [Serializable]
    public class PosRotScale : IXmlSerializable
    {
        [SerializeField]
        public Vector3 Pos;

        [SerializeField]
        public Quaternion Rot;

        [SerializeField]
        public Vector3 Scale;

        public PosRotScale()
        {
            this.Pos = Vector3.zero;
            this.Rot = Quaternion.identity;
            this.Scale = Vector3.one;
        }

        /// <summary>
        /// Snapshot of the transform at construction; the struct fields are copied, so later
        /// transform changes are not reflected.
        /// </summary>
        public PosRotScale(Transform t, CoordRef reference)
        {
            this.GetFromTransform(t, reference);
        }

        public PosRotScale(PosRotScale o)
        {
            this.Pos = o.Pos;
            this.Rot = o.Rot;
            this.Scale = o.Scale;
        }

        /// <summary>
        /// Only CoordRef.Local reads local values; any other value reads world values, where scale
        /// comes from lossyScale.
        /// </summary>
        public void GetFromTransform(Transform t, CoordRef refsys)
        {
            if (refsys == CoordRef.Local)
            {
                this.Pos = t.localPosition;
                this.Rot = t.localRotation;
                // localScale is relative to the parent, unlike the lossyScale used for world
                // space.
                this.Scale = t.localScale;
            }
            else
            {
                this.Pos = t.position;
                this.Rot = t.rotation;
                this.Scale = t.lossyScale;
            }
        }

        /// <summary>
        /// Only CoordRef.Local can apply all three values.
        /// </summary>
        public void SetInTransform(Transform t, CoordRef refsys)
        {
            if (refsys == CoordRef.Local)
            {
                t.localPosition = this.Pos;
                t.localRotation = this.Rot;
                t.localScale = this.Scale;
            }
            else
            {
                t.position = this.Pos;
                t.rotation = this.Rot;
                // Position and rotation are already applied when this throws, so a caller that
                // catches it is left with a moved and rotated transform.
                throw new Exception("cannot set lossy scale");
            }
        }

        /// <summary>
        /// Makes a new PosRot with the same position and rotation; the scale is discarded.
        /// </summary>
        public static implicit operator PosRot(PosRotScale prs)
        {
            return new PosRot(prs);
        }

        /// <summary>
        /// Scale is lerped component-wise like position, with t clamped to 0..1; e.g. t = 0.25 from
        /// scale (1,1,1) to (3,3,3) gives (1.5,1.5,1.5).
        /// </summary>
        public static PosRotScale Lerp(PosRotScale from, PosRotScale to, float t)
        {
            var r = new PosRotScale();
            r.Pos = Vector3.Lerp(from.Pos, to.Pos, t);
            r.Rot = Quaternion.Slerp(from.Rot, to.Rot, t);
            r.Scale = Vector3.Lerp(from.Scale, to.Scale, t);
            return r;
        }

        public override string ToString()
        {
            return string.Format("pos: {0}, rot: {1}, scale: {2}", Pos, Rot.eulerAngles, Scale);
        }

        /// <summary>
        /// One shared instance with public fields; assigning to its fields changes Default for
        /// every other reader.
        /// </summary>
        public static readonly PosRotScale Default = new PosRotScale();

        #region IXmlSerializable
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// An empty element leaves the constructor defaults, scale (1,1,1), in place.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                // Children may come in any order; unknown elements are skipped, and a missing
                // required attribute makes Single.Parse throw.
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
                            this.Rot = Quaternion.Euler(x, y, z);
                        }
                        else if (reader.Name == "scale")
                        {
                            // A non-empty xyz attribute takes precedence, and x, y, z are then
                            // ignored; e.g. xyz="2" gives scale (2,2,2).
                            var xyz = reader.GetAttribute("xyz");
                            if (!String.IsNullOrEmpty(xyz))
                            {
                                var scale = Single.Parse(xyz, CultureInfo.InvariantCulture);
                                z = scale;
                                y = scale;
                                x = scale;
                            }
                            else
                            {
                                // Used when xyz is absent or empty; all three attributes are then
                                // required.
                                x = Single.Parse(reader.GetAttribute("x"), CultureInfo.InvariantCulture);
                                y = Single.Parse(reader.GetAttribute("y"), CultureInfo.InvariantCulture);
                                z = Single.Parse(reader.GetAttribute("z"), CultureInfo.InvariantCulture);
                            }
                            this.Scale = new Vector3(x, y, z);
                        }
                        // Moves past the whole child element so the loop continues at the next
                        // sibling.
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

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("pos");
            writer.WriteAttributeString("x", Pos.x.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("y", Pos.y.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("z", Pos.z.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            writer.WriteStartElement("rot");
            writer.WriteAttributeString("x", Rot.eulerAngles.x.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("y", Rot.eulerAngles.y.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("z", Rot.eulerAngles.z.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
            writer.WriteStartElement("scale");
            // Exact float equality: (2,2,2) is written as xyz="2", while (2,2,2.0001) is written
            // with separate x, y and z attributes.
            if ((Scale.x == Scale.y) && (Scale.x == Scale.z))
            {
                writer.WriteAttributeString("xyz", Scale.x.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteAttributeString("x", Scale.x.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("y", Scale.y.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("z", Scale.z.ToString(CultureInfo.InvariantCulture));
            }
            writer.WriteEndElement();
        }
        #endregion
    };
}
