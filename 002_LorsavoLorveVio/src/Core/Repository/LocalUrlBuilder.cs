using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Utils;
using System;
using System.IO;
using UnityEngine;
namespace Lorsavo.LorveVio.Core.Repository
{
    /// <summary>
    /// LocalUrlBuilder can be used to build URL's to access and save files on Repositories that use PathResolverRoleClass.Local
    /// </summary>
    public class LocalUrlBuilder : IUrlAndPathBuilder
    {
        static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        public enum RootReference
        {
            PersistentDataPath, // use PersistentDataPath [default]
            StreamingAssetPath // use StreamingAssetsPath
        };

        private string repositoryRoot;

        /// <summary>
        /// Initializes a new instance of the <see cref="Lorsavo.LorveVio.Core.Repository.LocalUrlBuilder"/> class.
        /// </summary>
        /// <param name="rootReference">Directory <seealso cref="Lorsavo.LorveVio.Core.Repository.LocalUrlBuilder.RootReference"/>reference for the root of the REPO</param>
        /// <param name="rootLocation">The root location to be used inside the repository. The repository will be rooted at
        ///(value specified by <paramref name="rootReference"/> selector)/<paramref name="rootLocation"/></param>
        /// <example>LocalUrlBuilder(RootReference.PersistentDataPath, "/Data/RecoDB");</example>
        public LocalUrlBuilder(RootReference rootReference = RootReference.PersistentDataPath, string rootLocation = null)
        {
            string rootPath;
            switch (rootReference)
            {
                case RootReference.StreamingAssetPath:
                    rootPath = Application.streamingAssetsPath;
                    this.HasWriteAccess = false;
                    break;
                case RootReference.PersistentDataPath:
                default:
                    rootPath = Application.persistentDataPath;
                    this.HasWriteAccess = true;
                    break;
            }
			if (!String.IsNullOrEmpty (rootLocation))
            {
                this.repositoryRoot = PathUtils.CombinePathForward(rootPath, rootLocation);
            }
            else
            {
                this.repositoryRoot = rootPath;
            }
        }

        /// <summary>
        /// Gets the file URL for a file path.
        /// </summary>
        /// <returns>The UnityWWW prefixed URL to the File.</returns>
        /// <param name="filePath">Path to the file itself.</param>
        public static string GetFileUrl(string filePath)
        {
            return "file://" + Uri.EscapeUriString(filePath);
        }

        /// <summary>
        /// Gets the root of the Repository the UrlBuilder is connected to
        /// </summary>
        /// <value>The repository root.</value>
        public string RepositoryRoot { get { return this.repositoryRoot; } }

        public bool HasWriteAccess { get; private set; }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Gets the file path for the repository resource.
        /// This maps to the way the files are stored on the device.
        /// OUTPUT::  "RepositoryRoot/fileSubpath"
        /// <example>GetFilePath("1234/banner/abc.png") -> LocalUrlBuilder.RepositoryRoot + "/1234/banner/abc.png"</example>
        /// </summary>
        /// <returns>The file path.</returns>
        /// <param name="fileSubpath">File subpath.</param>
        public string GetFilePath(string fileSubpath)
        {
            return PathUtils.CombinePathForward(this.repositoryRoot, fileSubpath);
        }

        /// <summary>
        /// Maps an absolute path to a file path of repo
        /// </summary>
        /// <returns>The path relative to the repository root.</returns>
        /// <example>/private/blah/RecoDB/1234/banner/abc.png -> RecoDB/1234/banner/abc.png when repo root = /private/blah</example>
        /// <param name="absolutePath">Absolute path.</param>
        public string GetResourceId(string absolutePath)
        {
            return absolutePath.Substring(this.RepositoryRoot.Length + 1);
        }

        /// <summary>
        /// Gets the URL for the specified file subpath.
        /// This maps to the URI used to access the file
        /// OUTPUT::  "file://" + URI.Escape(RepositoryRoot/fileSubpath)
        ///  <example>GetUrl("1234/banner/abc.png") -> "file://" + EscapeUriString(/home/XYZ/1234/banner/abc.png)</example>
        /// </summary>
        /// <returns>The URL.</returns>
        /// <param name="fileSubpath">File subpath.</param>
        public string GetUrl(string fileSubpath)
        {
            return GetFileUrl(this.GetFilePath(fileSubpath));
        }

        public override string ToString()
        {
            return string.Format("[LocalUrlBuilder: repositoryRoot={0}]", this.repositoryRoot);
        }
    }
}
