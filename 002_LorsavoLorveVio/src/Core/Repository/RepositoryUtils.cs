/*
 * Holds the shared, mutable name of the bundled repository folder.
 */
namespace Lorsavo.LorveVio.Core.Repository
{
    public static class RepositoryUtils
    {
        public static string BundledRepoFolder = "repo";
    }
}
