/*
 * Builds escaped URLs for a remote repository by joining a fixed root and a subpath.
 */
using Lorsavo.LorveVio.Core.Logger;

namespace Lorsavo.LorveVio.Core.Repository
{
    public class RemoteUrlBuilder : IUrlBuilder
    {
        static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        private string repositoryRoot;

        public RemoteUrlBuilder(string repositoryRoot)
        {
            if (!IsRemoteRoot(repositoryRoot))
            {
                Log.Error("Cannot handle remote repository root: " + repositoryRoot);
            }
            this.repositoryRoot = repositoryRoot;
        }

        public string GetUrl(string fileSubpath)
        {
            // Joins with a single '/' and then escapes. A root R with subpath "a b.png" gives R +
            // "/a%20b.png", and a root already ending in '/' yields a doubled slash.
            return System.Uri.EscapeUriString(repositoryRoot + "/" + fileSubpath);
        }

        public static bool IsRemoteRoot(string url)
        {
            return true;
        }
    }
}
