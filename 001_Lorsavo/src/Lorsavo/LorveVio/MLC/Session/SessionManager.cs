/*
 * Keeps the current session and its entries, and stores sessions in the repository through a
 * session serialization, one folder a session:
 *   sessions/<id>/session.json, entries.json, annotations/<annotationId>.json,
 *   screenshots/<file name>.
 * GetSyncedSessionIds lists the sessions written by SaveSession since the start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.MLC.Annotation;

namespace Lorsavo.LorveVio.MLC.Session
{
    public class SessionManager : ISessionManager
    {
        private const string SessionsFolder = "sessions";

        private readonly IRepository repository;
        private readonly ISessionSerialization serialization;
        /// <summary>
        /// Holds each session id at most once; only SaveSession adds to it, and it lives in memory,
        /// so each new manager starts with an empty list.
        /// </summary>
        private readonly List<string> syncedSessionIds = new List<string>();
        /// <summary>
        /// Entries of the current session, null until StartSession; LogEntry and SaveSession need
        /// StartSession to have run first.
        /// </summary>
        private SessionEntries currentEntries;

        public SessionManager(IRepository repository, ISessionSerialization serialization)
        {
            this.repository = repository;
            this.serialization = serialization;
        }

        public Session CurrentSession { get; private set; }

        public void StartSession(LorveVioApp lorveVioApp)
        {
            // The "N" format gives 32 hex digits with no hyphens, so the id also works as a folder
            // name; the session and its entries share this id.
            string id = Guid.NewGuid().ToString("N");
            CurrentSession = new Session(id) { StartTimestamp = DateTime.UtcNow, SessionEntriesId = id };
            currentEntries = new SessionEntries(id);
        }

        /// <summary>
        /// Takes milliseconds since the Unix epoch; for example 1500 sets the start 1.5 seconds
        /// after the epoch, in UTC.
        /// </summary>
        public void SetCreatedAtTimestamp(long timestamp)
        {
            CurrentSession.StartTimestamp = SessionExtension.ConvertUnixMillisecondsToDate(timestamp);
        }

        public void SaveSession()
        {
            // The end time is set before writing so that the saved session holds it; saving again
            // overwrites both files with a later end time.
            CurrentSession.EndTimestamp = DateTime.UtcNow;
            Save(SessionPath(CurrentSession.Id, "session"), stream => serialization.WriteSession(stream, CurrentSession));
            Save(SessionPath(CurrentSession.Id, "entries"), stream => serialization.WriteSessionEntries(stream, currentEntries));
            // Without this check, saving the same session twice would list its id twice.
            if (!syncedSessionIds.Contains(CurrentSession.Id))
            {
                syncedSessionIds.Add(CurrentSession.Id);
            }
        }

        public void LogEntry(SessionEntry sessionEntry)
        {
            currentEntries.Add(sessionEntry);
        }

        /// <summary>
        /// Needs a started session, because the entry is built with the current session's id.
        /// </summary>
        public void LogEntry(IEntity entity, ActionType actionType)
        {
            LogEntry(SessionEntry.Create(CurrentSession.Id, entity, actionType));
        }

        /// <summary>
        /// Writes the annotation file at once under a new id, but the session's list of annotations
        /// reaches storage only at the next SaveSession.
        /// </summary>
        public string SaveAnnotation(AnnotationData annotation)
        {
            string id = Guid.NewGuid().ToString("N");
            var data = new SessionAnnotationData(id) { AnnotationData = annotation };
            Save(SessionPath(CurrentSession.Id, "annotations/" + id), stream => serialization.WriteSessionAnnotation(stream, data));
            CurrentSession.Annotations.Add(new SessionAnnotation(id));
            return id;
        }

        /// <summary>
        /// Reads the repository, so it also finds sessions written in earlier runs; it returns an
        /// empty list when the folder or its children are missing.
        /// </summary>
        public IList<string> GetSessionIds()
        {
            var ids = new List<string>();
            FileSystemObject sessions = repository.GetFileSystemObject(SessionsFolder);
            if (sessions != null && sessions.Children != null)
            {
                foreach (FileSystemObject child in sessions.Children)
                {
                    if (child.Type == FileSystemObject.FileSystemType.Directory)
                    {
                        ids.Add(child.Name);
                    }
                }
            }
            return ids;
        }

        public IList<string> GetSyncedSessionIds()
        {
            return syncedSessionIds.AsReadOnly();
        }

        /// <summary>
        /// The lookup runs at once, and the returned promise is already resolved with its result.
        /// </summary>
        public IPromise<FileSystemObject> LoadFileSystemObject()
        {
            return Promise.Resolved(repository.GetFileSystemObject(SessionsFolder, true));
        }

        public IPromise<Session> LoadSession(string id)
        {
            return repository.LoadStreamAsync(SessionPath(id, "session"), ResourceType.Text)
                .Then(stream => serialization.ReadSession(stream));
        }

        public IPromise<SessionEntries> LoadSessionEntries(Session session)
        {
            return repository.LoadStreamAsync(SessionPath(session.Id, "entries"), ResourceType.Text)
                .Then(stream => serialization.ReadSessionEntries(stream));
        }

        /// <summary>
        /// Keeps only the source's file name, so two screenshots with the same name in one session
        /// get the same resource id.
        /// </summary>
        public void SaveSharedScreenshot(string sourceScreenshotFilePath)
        {
            string resourceId = SessionsFolder + "/" + CurrentSession.Id + "/screenshots/" + Path.GetFileName(sourceScreenshotFilePath);
            using (var stream = File.OpenRead(sourceScreenshotFilePath))
            {
                repository.SaveStream(resourceId, stream);
            }
            CurrentSession.SharedScreenshots.Add(new SessionSharedScreenshot(resourceId));
        }

        public IPromise<AnnotationData> LoadAnnotation(Session session, string annotationId)
        {
            return repository.LoadStreamAsync(SessionPath(session.Id, "annotations/" + annotationId), ResourceType.Text)
                .Then(stream => serialization.ReadSessionAnnotation(stream).AnnotationData);
        }

        /// <summary>
        /// For example, id "ab", name "entries" and extension ".json" give
        /// "sessions/ab/entries.json"; no dot is added here, so FileExtension must supply it.
        /// </summary>
        private string SessionPath(string sessionId, string name)
        {
            return SessionsFolder + "/" + sessionId + "/" + name + serialization.FileExtension;
        }

        /// <summary>
        /// Serializes into memory first; the position is reset to 0 so that SaveStream reads from
        /// the start and not from where the writer stopped.
        /// </summary>
        private void Save(string resourceId, Action<Stream> write)
        {
            using (var stream = new MemoryStream())
            {
                write(stream);
                stream.Position = 0;
                repository.SaveStream(resourceId, stream);
            }
        }
    }
}
