using System;
using System.IO;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Utils
{
    public class ApplicationUtil
    {
        private static ILogger Log = LoggerFactory.GetLoggerForClass();

        public static void OpenDocument(String filePath, IRepository repository, String callbackGO = "")
        {
            Log.Info("Open document: " + filePath);

            if (filePath == null)
            {
                return;
            }

            OpenDocumentForPlatform(filePath, repository, callbackGO);
        }

        private static void OpenDocumentForPlatform(String filePath, IRepository repository, String callbackGO)
        {
            if (filePath.StartsWith(RepositoryUtils.BundledRepoFolder + "/"))
            {
                var filePathWithoutRepoFolder = filePath.Substring((RepositoryUtils.BundledRepoFolder + "/").Length);
                var tempFilePath = PathUtils.CombinePathForward(Application.temporaryCachePath, filePathWithoutRepoFolder);
                Directory.CreateDirectory(Path.GetDirectoryName(tempFilePath));
                using (var inputStream = repository.LoadStream(filePathWithoutRepoFolder, ResourceType.Any))
                {
                    using (var outputStream = new FileStream(tempFilePath, FileMode.Create))
                    {
                        inputStream.CopyTo(outputStream);
                    }
                }

                filePath = tempFilePath;
            }

#if UNITY_ANDROID
            Log.Info("OpenDocumentForPlatform (Android): " + filePath);
            NativeShare.ShareFile("application/pdf", filePath, string.Empty, "Share", NativeShare.ShareType.View);
#elif UNITY_IOS
            Log.Info("OpenDocumentForPlatform (iOS): " + filePath);
            NativeShare.ShareFile("application/pdf", filePath, string.Empty, "Share", NativeShare.ShareType.View);
#else
            Application.OpenURL(filePath);
#endif
        }
    }
}
