using System;
using Lorsavo.LorveVio.Core.Utils;
using UnityEngine;


namespace Lorsavo.LorveVio.Core.Repository
{

    /// <summary>
    /// JarUrlBuilder can be used to build URL's to access files on Repositories that use PathResolverRoleClass.Jar
    /// </summary>
    public class JarUrlBuilder : IUrlAndPathBuilder
    {
        private string repositoryRoot;
        private AndroidJavaObject assetsmanager;
        /// <summary>
        /// Initializes a new instance of the <see cref="Lorsavo.LorveVio.Core.Repository.JarUrlBuilder"/> class.
        /// </summary>
        /// <param name="rootLocation">The root location to be used inside the application's assets.</param>
        /// <example>JarUrlBuilder("Data/RecoDB");</example>
        public JarUrlBuilder(string rootLocation = null)
        {
            if (!string.IsNullOrEmpty(rootLocation))
            {
                this.repositoryRoot = rootLocation;
            }
            else
            {
                this.repositoryRoot = string.Empty;
            }
        }

        /// <summary>
        /// Gets the root of the Repository the UrlBuilder is connected to
        /// </summary>
        /// <value>The repository root.</value>
        public string RepositoryRoot { get { return this.repositoryRoot; } }

        public bool HasWriteAccess { get { return false; } }

        public bool FileExists(string filePath)
        {
            var exists = true;
            try
            {
                var stream = GetAssetsManager().Call<AndroidJavaObject>("open", filePath);
            }
            catch (Exception)
            {
                exists = false;
            }
            return exists;
        }

        public bool DirectoryExists(string directoryPath)
        {
            var dirContent = ListDirectoryContent(directoryPath);
            return (dirContent != null && dirContent.Length > 0);
        }

        public string[] ListDirectoryContent(string directoryPath)
        {
            var content = GetAssetsManager().Call<string[]>("list", directoryPath);
            for (var i = 0; i < content.Length; i++)
            {
                content[i] = Lorsavo.LorveVio.Core.Utils.PathUtils.CombinePathForward(directoryPath, content[i]);
            }
            return content;
        }

        /// <summary>
        /// Gets the file path for the repository resource.
        /// OUTPUT::  "RepositoryRoot/fileSubpath"
        /// <example>GetFilePath("1234/banner/abc.png") -> JarUrlBuilder.RepositoryRoot + "/1234/banner/abc.png"</example>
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
        /// <example>RecoDB/1234/banner/abc.png -> 1234/banner/abc.png when repo root = RecoDB</example>
        /// <param name="absolutePath">Absolute path.</param>
        public string GetResourceId(string absolutePath)
        {
            return absolutePath.Substring(this.RepositoryRoot.Length + 1);
        }

        /// <summary>
        /// Gets the URL for the specified file subpath.
        /// OUTPUT::  StreamingAssetsPath/RepositoryRoot/fileSubpath
        /// </summary>
        /// <returns>The URL.</returns>
        /// <param name="fileSubpath">File subpath.</param>
        public string GetUrl(string fileSubpath)
        {
            return PathUtils.CombinePathForward(Application.streamingAssetsPath, GetFilePath(fileSubpath));
        }

        public override string ToString()
        {
            return string.Format("[JarUrlBuilder: repositoryRoot={0}]", this.repositoryRoot);
        }

        private AndroidJavaObject GetAssetsManager()
        {
            if (this.assetsmanager == null)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                this.assetsmanager = jo.Call<AndroidJavaObject>("getAssets");
            }
            return assetsmanager;
        }
    }
}
