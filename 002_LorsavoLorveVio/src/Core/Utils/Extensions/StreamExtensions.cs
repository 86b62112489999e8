/*
 * Copies one stream into another in 32768-byte chunks until Read returns zero. Neither stream is
 * flushed, rewound or closed here.
 */
using System.IO;

namespace Lorsavo.LorveVio.Core.Utils.Extensions
{
    public static class StreamExtensions
    {
        public static void CopyTo(this Stream source, Stream destination)
        {
            byte[] buffer = new byte[32768];
            int bytesRead;
            while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, bytesRead);
            }
        }
    }
}
