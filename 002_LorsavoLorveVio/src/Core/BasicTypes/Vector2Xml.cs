/*
 * Wraps a Vector2 so it can be XML-serialized as two attributes on one element, and converts
 * implicitly to and from Vector2. Attribute names come from the virtual GetAttributeName, so
 * subclasses can rename them while reading and writing stay the same.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Lorsavo.LorveVio.Core.BasicTypes
{
    public class Vector2Xml : IXmlSerializable
    {
        private Vector2 data;

        public Vector2Xml()
            : this(Vector2.zero)
        {
        }

        public Vector2Xml(Vector2 v)
        {
            this.data = v;
        }

        /// <summary>
        /// Returns a copy of the struct; a null wrapper throws NullReferenceException.
        /// </summary>
        public static implicit operator Vector2(Vector2Xml v)
        {
            return v.data;
        }

        public static implicit operator Vector2Xml(Vector2 v)
        {
            return new Vector2Xml(v);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Attributes are read while the reader is still on the start tag; a missing attribute
        /// makes Single.Parse throw.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            this.data.x = Single.Parse(reader.GetAttribute(this.GetAttributeName(0)), CultureInfo.InvariantCulture);
            this.data.y = Single.Parse(reader.GetAttribute(this.GetAttributeName(1)), CultureInfo.InvariantCulture);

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
        /// Writes only attributes, in invariant culture, so 1.5 is never written as 1,5; the
        /// element itself is written by the caller.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString(this.GetAttributeName(0), this.data.x.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(this.GetAttributeName(1), this.data.y.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Index 0 is x and 1 is y; any other index falls back to x.
        /// </summary>
        protected virtual string GetAttributeName(int index)
        {
            switch (index)
            {
                case 0:
                    return "x";
                case 1:
                    return "y";
                default:
                    return "x";
            }
        }
    }
}
