/*
 * Wraps a Vector4 so it can be XML-serialized as four attributes on one element, and converts
 * implicitly to and from Vector4. Attribute names come from the virtual GetAttributeName, so a
 * subclass such as PaddingXml reuses the reading and writing under its own names. Values are
 * parsed and formatted in invariant culture.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Lorsavo.LorveVio.Core.BasicTypes
{
    public class Vector4Xml : IXmlSerializable
    {
        private Vector4 data;

        public Vector4Xml()
            : this(Vector4.zero)
        {
        }

        public Vector4Xml(Vector4 v)
        {
            this.data = v;
        }

        /// <summary>
        /// Returns a copy of the struct; a null wrapper throws NullReferenceException.
        /// </summary>
        public static implicit operator Vector4(Vector4Xml v)
        {
            return v.data;
        }

        public static implicit operator Vector4Xml(Vector4 v)
        {
            return new Vector4Xml(v);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// All four attributes are required; a missing one makes Single.Parse throw, and components
        /// read before it are already overwritten.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            this.data.x = Single.Parse(reader.GetAttribute(this.GetAttributeName(0)), CultureInfo.InvariantCulture);
            this.data.y = Single.Parse(reader.GetAttribute(this.GetAttributeName(1)), CultureInfo.InvariantCulture);
            this.data.z = Single.Parse(reader.GetAttribute(this.GetAttributeName(2)), CultureInfo.InvariantCulture);
            this.data.w = Single.Parse(reader.GetAttribute(this.GetAttributeName(3)), CultureInfo.InvariantCulture);

            // Read the end element or empty element
            var isEmpty = reader.IsEmptyElement;
            // IsEmptyElement must be captured before ReadStartElement moves the reader; only a
            // non-empty element has an end tag left to consume.
            reader.ReadStartElement();
            if (!isEmpty)
            {
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes only the four attributes; the enclosing element is written by the caller.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString(this.GetAttributeName(0), this.data.x.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(this.GetAttributeName(1), this.data.y.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(this.GetAttributeName(2), this.data.z.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(this.GetAttributeName(3), this.data.w.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Indices 0 to 3 map to x, y, z, w; any other index falls back to x.
        /// </summary>
        protected virtual string GetAttributeName(int index)
        {
            switch (index)
            {
                case 0:
                    return "x";
                case 1:
                    return "y";
                case 2:
                    return "z";
                case 3:
                    return "w";
                default:
                    return "x";
            }
        }
    }
}
