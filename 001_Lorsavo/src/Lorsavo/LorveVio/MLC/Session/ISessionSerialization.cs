using System.IO;

namespace Lorsavo.LorveVio.MLC.Session
{
    /// <summary>
    /// Defines the interface for the session serialization.
    /// </summary>
    public interface ISessionSerialization
    {
        /// <summary>
        /// Gets the file extension.
        /// </summary>
        string FileExtension { get; }

        /// <summary>
        /// Writes the session.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="session">The session.</param>
        void WriteSession(Stream stream, Session session);

        /// <summary>
        /// Writes the entries.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="sessionEntries">The session entries.</param>
        void WriteSessionEntries(Stream stream, SessionEntries sessionEntries);

        /// <summary>
        /// Writes the annotation.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="sessionAnnotation">The session annotation.</param>
        void WriteSessionAnnotation(Stream stream, SessionAnnotationData sessionAnnotation);

        /// <summary>
        /// Writes the screenshot.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="sessionScreenshot">The session screenshot.</param>
        void WriteSessionSharedScreenshot(Stream stream, SessionSharedScreenshot sessionScreenshot);

        /// <summary>
        /// Reads the session.
        /// </summary>
        /// <param name="stream">The stream.</param>
        Session ReadSession(Stream stream);

        /// <summary>
        /// Reads the entries.
        /// </summary>
        /// <param name="stream">The stream.</param>
        SessionEntries ReadSessionEntries(Stream stream);

        /// <summary>
        /// Reads the annotation.
        /// </summary>
        /// <param name="stream">The stream.</param>
        SessionAnnotationData ReadSessionAnnotation(Stream stream);

        /// <summary>
        /// Reads screenshot.
        /// </summary>
        /// <param name="stream">The stream.</param>
        SessionSharedScreenshot ReadSessionSharedScreenshot(Stream stream);
    }
}
