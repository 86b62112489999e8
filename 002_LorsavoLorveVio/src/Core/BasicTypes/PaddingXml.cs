/*
 * Four-component padding that reuses the XML attribute reading and writing of Vector4Xml but gives
 * the attributes padding names.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Core.BasicTypes
{
    public class PaddingXml : Vector4Xml
    {
        public PaddingXml()
            : base()
        {
        }

        public PaddingXml(Vector4 v) 
            : base(v)
        {
        }

        public static implicit operator PaddingXml(Vector4 v)
        {
            return new PaddingXml(v);
        }

        /// <summary>
        /// Maps vector components to attribute names: x is left, y right, z top, w bottom; any
        /// other index falls back to left, as the base falls back to x.
        /// </summary>
        protected override string GetAttributeName(int index)
        {
            switch (index)
            {
                case 0:
                    return "left";
                case 1:
                    return "right";
                case 2:
                    return "top";
                case 3:
                    return "bottom";
                default:
                    return "left";
            }
        }
    }
}
