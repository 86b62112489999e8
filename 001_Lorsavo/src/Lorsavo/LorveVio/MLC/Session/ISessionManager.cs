/*
 * Manages the current session. StartSession opens one for a LorveVioApp, entries, annotations and
 * shared screenshots are recorded into it, and SaveSession persists it. Stored sessions, their
 * entries, annotations and the file system object are loaded asynchronously through promises.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.MLC.Annotation;

namespace Lorsavo.LorveVio.MLC.Session
{
    public interface ISessionManager
    {
        Session CurrentSession { get; }

        void StartSession(LorveVioApp lorveVioApp);

        void SetCreatedAtTimestamp(long timestamp);
        void SaveSession();
        void LogEntry(SessionEntry sessionEntry);
        /// <summary>
        /// Alternative to the overload above: it logs an entity with an action kind instead of a
        /// prepared SessionEntry.
        /// </summary>
        void LogEntry(IEntity entity, ActionType actionType);
        string SaveAnnotation(AnnotationData annotation);
        /// <summary>
        /// Two id lists: one covering all sessions and one covering only those reported as synced.
        /// </summary>
        IList<string> GetSessionIds();
        IList<string> GetSyncedSessionIds();
        IPromise<FileSystemObject> LoadFileSystemObject();
        IPromise<Session> LoadSession(string id);
        IPromise<SessionEntries> LoadSessionEntries(Session session);
        /// <summary>
        /// Saves the shared screenshot into the current session.
        /// </summary>
        /// <param name="sourceScreenshotFilePath">Path of the screenshot file to be shared.</param>
        void SaveSharedScreenshot(string sourceScreenshotFilePath);

        /// <summary>
        /// An annotation is looked up within a given session, not globally.
        /// </summary>
        IPromise<AnnotationData> LoadAnnotation(Session session, string annotationId);
    }
}
