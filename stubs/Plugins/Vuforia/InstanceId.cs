// Part of the stand-in for the Vuforia AR camera SDK.
using System.Text;

namespace Vuforia
{
    public class InstanceId
    {
        public InstanceId(byte[] buffer, InstanceIdType dataType)
        {
            Buffer = buffer;
            DataType = dataType;
        }

        public InstanceIdType DataType { get; private set; }

        public byte[] Buffer { get; private set; }

        public ulong NumericValue
        {
            get
            {
                ulong value = 0;
                for (int i = Buffer.Length - 1; i >= 0; i--) value = (value << 8) | Buffer[i];
                return value;
            }
        }

        public string StringValue { get { return Encoding.ASCII.GetString(Buffer); } }
    }
}
