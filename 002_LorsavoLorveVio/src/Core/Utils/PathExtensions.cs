/*
 * Forwards to PathUtils.EnsureForwardSeparator so it can be called on a path string.
 */
namespace Lorsavo.LorveVio.Core.Utils
{
    public static class PathExtensions
    {
        public static string EnsureForwardSeparator(this string path)
        {
            return PathUtils.EnsureForwardSeparator(path);
        }
    }
}
