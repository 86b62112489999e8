using System;

namespace Lorsavo.LorveVio.Core.Tracker
{
    /// <summary>
    /// Provides some target specific information which might be helpful to differentiate certain targets.
    /// </summary>
    public class TargetData
    {       
        readonly byte[] bytes;

        readonly DataType type;

        public TargetData(byte[] bytes)
        {
            this.bytes = bytes;
            this.type = DataType.Byte;
        }

        public TargetData(byte[] bytes, DataType type)
        {
            this.bytes = bytes;
            this.type = type;
        }

        public TargetData(ulong value)
        {
            this.bytes = BitConverter.GetBytes(value);
            this.type = DataType.UInt64;
        }

        public TargetData(string value)
        {
            this.bytes = Array.ConvertAll<char, byte>(value.ToCharArray(), (c) => (byte)c);
            this.type = DataType.String;
        }

        /// <summary>
        /// This method creates a numeric value of the bits.
        /// </summary>
        /// <returns> The numeric result. </returns>
        public ulong Numeric
        {
            get
            {
                return BitConverter.ToUInt64(bytes, 0);
            }
        }

        /// <summary>
        /// This method creates a string out of the bits.
        /// </summary>
        /// <returns>The string result.</returns>
        public string String
        {
            get
            {
                return type == DataType.String ? new string(Array.ConvertAll<byte, char>(bytes, (b) => (char)b)) : BitConverter.ToString(bytes, 0);
            }
        }

        /// <summary>
        /// This method returns the internal byte array which represents the data.
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                return bytes;
            }
        }


        /// <summary>
        /// This method returns a string out of the found data.
        /// </summary>
        public override string ToString()
        {
            switch (type)
            {
                case DataType.UInt64:
                    return Numeric.ToString();
                case DataType.String:
                default:
                    return String;
            }
        }

        public enum DataType
        {
            UInt64,
            String,
            Byte
        }
    }

}
