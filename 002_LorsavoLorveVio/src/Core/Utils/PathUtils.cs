using System.IO;

namespace Lorsavo.LorveVio.Core.Utils
{
    /// <summary>
    /// This class helps to generate the correct file paths depending on the operating system.
    /// </summary>
    public class PathUtils
    {
        private const char ForwardSlash = '/';
        private const char BackSlash = '\\';

        public PathUtils() { }

        /// <summary>
        /// Ensures specified path string uses the directory separator character used by the file system.
        /// </summary>
        /// <param name="path">Path to ensure consistency.</param>
        /// <returns>
        /// The input path with consistent directory separator.
        /// </returns>
        public static string EnsureSystemSeparator(string path)
        {
            if (path == null)
                return path;

            char other = Path.DirectorySeparatorChar != PathUtils.ForwardSlash
                ? PathUtils.ForwardSlash
                : PathUtils.BackSlash;

            return path.Replace(other, Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Ensures specified path string uses forward slash directory separator.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>The path.</returns>
        public static string EnsureForwardSeparator(string path)
        {
            if (path == null)
                return path;

            return path.Replace('\\', '/');
        }

        /// <summary>
        /// Combines two strings to a path with forward slashes.
        /// </summary>
        /// <param name="path1">The first path.</param>
        /// <param name="path2">The second path.</param>
        /// <returns>A combined path consisting of forward slashes only.</returns>
        public static string CombinePathForward(string path1, string path2)
        {
            return EnsureForwardSeparator(Path.Combine(path1, path2));
        }

        /// <summary>
        /// Normalizes a path string.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>The path.</returns>
        public static string Normalize(string path)
        {
            return path;
        }
    }
}
