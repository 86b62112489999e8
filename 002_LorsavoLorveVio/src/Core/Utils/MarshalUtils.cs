using System;
using System.Runtime.InteropServices;

namespace Lorsavo.LorveVio.Core.Utils
{
    /// <summary>
    /// Utility functions for marshalling data structures.
    /// </summary> 
    public static class MarshalUtils
    {
        /// <summary>
        /// Gets the size of the structure type for local use.
        /// </summary>
        public static int SizeOf<T>()
        {
            return Marshal.SizeOf(typeof(T));
        }

        /// <summary>
        /// Convert a byte array to structure.
        /// </summary>
        public static T ConvertToStructure<T>(byte[] data) where T : struct
        {
            var size = Marshal.SizeOf(typeof(T));
            IntPtr ptr = Marshal.AllocHGlobal(size);

            Marshal.Copy(data, 0, ptr, size);
            T structure = (T)Marshal.PtrToStructure(ptr, typeof(T));
            Marshal.FreeHGlobal(ptr);
            return structure;
        }

        /// <summary>
        /// Convert a structure to byte array.
        /// </summary>
        public static byte[] ConvertToBytes<T>(T structure) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            var data = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(structure, ptr, false);
            Marshal.Copy(ptr, data, 0, size);
            Marshal.FreeHGlobal(ptr);

            return data;
        }
    }
}
