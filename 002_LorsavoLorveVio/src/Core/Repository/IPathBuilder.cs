/*
 * Turns file subpaths into file paths under a repository root, tests paths for files and
 * directories, and maps absolute paths back to resource ids.
 */
namespace Lorsavo.LorveVio.Core.Repository
{
    public interface IPathBuilder : IAnyBuilder
    {
        bool HasWriteAccess { get; }

        string RepositoryRoot { get; }

        string GetFilePath(string fileSubpath);

        bool FileExists(string path);

        bool DirectoryExists(string path);

        string GetResourceId(string absolutePath);
    }
}
