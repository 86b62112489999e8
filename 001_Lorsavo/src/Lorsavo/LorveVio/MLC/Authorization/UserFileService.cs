/*
 * Defines the user-folder and user-file records and a response shape, plus a service whose request
 * performs no transfer. StartGetUserFiles ignores its arguments and at once raises
 * UserFilesInfoFinishedEvent with status OK and an empty folder array on the caller's thread. It
 * then queues SyncCompletedEvent through the Unity dispatcher, so the sync notice always arrives
 * after the info notice. The conversion and load methods return empty or null results.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.Utils;
using Lorsavo.LorveVio.Experience.LocalUser;
using Lorsavo.LorveVio.Experience.Offline;
using Lorsavo.LorveVio.Experience.Data;
using Lorsavo.LorveVio.Experience.ScriptableObjects;

namespace Lorsavo.LorveVio.MLC.Authorization
{
    [Serializable]
    public class UserFolder
    {
        public int id;
        public string name;
        public string platform;
        public int parentId;
        public UserFile[] Assets;
    }

    [Serializable]
    public class UserFile
    {
        public int id;
        public string name;
        public string uuid;
        public string mimeType;
        public string extension;
        public string fileToken;
        public string languageCode;
        public int userId;
        public int filebrowserFolderId;
        public string basePath;
        public string fileName;
        public string hashMd5;
        public Int64 fileSize;
    }

    /// <summary>
    /// Carries the folder array with a numeric code and a message.
    /// </summary>
    public class UserFilesResponse
    {
        public UserFolder[] result;
        public int code;
        public string msg;
    }

    public class UserFilesRequestEventArgs : EventArgs
    {
        public UserFilesRequestStatus Status { get; set; }

        public UserFolder[] Folders { get; set; }
    }

    public class UserFileService
    {
        public event EventHandler<UserFilesRequestEventArgs> UserFilesInfoFinishedEvent;

        public event EventHandler SyncCompletedEvent;
        private IUnityProvider unityProvider = null;

        /// <summary>
        /// Only unityProvider is kept; OnSyncCompleted uses it whenever the sync event has
        /// subscribers.
        /// </summary>
        public UserFileService(IUnityProvider unityProvider, ILorveVioSetup lorveVioSetup, AuthenticationService authService)
        {
            this.unityProvider = unityProvider;
        }


        public void StartGetUserFiles(string token, int experienceId, string localRootPath, string username)
        {
            OnUserFilesRequestFinished();
        }

        private void OnUserFilesRequestFinished()
        {
            var handler = UserFilesInfoFinishedEvent;
            if (handler != null)
            {
                var userFilesRequestEventArgs = new UserFilesRequestEventArgs();

                userFilesRequestEventArgs.Status = UserFilesRequestStatus.OK;
                // An empty array rather than null, so subscribers can iterate Folders directly.
                userFilesRequestEventArgs.Folders = new UserFolder[0];
                handler(this, userFilesRequestEventArgs);
            }
            // Runs whether or not anyone listens to the info event.
            OnSyncCompleted();
        }


        private void OnSyncCompleted()
        {
            var handler = SyncCompletedEvent;
            if (handler != null)
            {
                // The handler list is captured now and invoked later by the dispatcher, so
                // subscribers added after this point are not called for this sync.
                unityProvider.Dispatcher.Dispatch(() => { handler(this, EventArgs.Empty); });
            }
        }

        public FileSrcDst[] StructToList(UserFolder[] folders, string serverBasePath)
        {
            // Returns an empty array for any input.
            return new FileSrcDst[0];
        }

        /// <summary>
        /// Remove all unused folders and assets of all users
        /// </summary>
        public void CleanupUnusedUserDataAll()
        {

        }

        internal IPromise<FileSystemObject> LoadFileSystemObject()
        {
            // Resolves immediately with null, so callers have to handle a null FileSystemObject.
            return Promise.Resolved<FileSystemObject>(null);

        }
    }
}
