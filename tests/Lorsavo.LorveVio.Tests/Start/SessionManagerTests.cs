/*
 * Round-trips a saved session through SessionManager after a full start-up, covering an
 * annotation, a shared screenshot and the lookup of an unknown session.
 */
using System.Collections.Generic;
using System.IO;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.MLC.Annotation;
using Lorsavo.LorveVio.MLC.Annotation.TextBoxManager;
using Lorsavo.LorveVio.MLC.Session;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Start
{
    public class SessionManagerTests : StartTest
    {
        [Fact]
        public void ASavedSessionReadsBackWithItsAnnotationAndScreenshot()
        {
            Start("apps/two-scenes.xml");
            var sessions = IoCContainer.Instance.Resolve<ISessionManager>();
            string screenshot = Path.Combine(Root, "shot.png");
            File.WriteAllBytes(screenshot, new byte[] { 1, 2, 3 });
            var line = new AnnotationLine(new List<Vector2> { new Vector2(1, 2), new Vector2(3, 4) }, Color.red);

            string annotationId = sessions.SaveAnnotation(new AnnotationData { Lines = new List<AnnotationLine> { line }, TextBoxes = new List<TextBoxData>() });
            // The screenshot's bytes are later read back from under the persistent data path,
            // through the Uri stored in the session.
            sessions.SaveSharedScreenshot(screenshot);
            sessions.SaveSession();

            // After SaveSession the current session is listed among the synced ids.
            Assert.Equal(new[] { sessions.CurrentSession.Id }, sessions.GetSyncedSessionIds());
            Session saved = sessions.LoadSession(sessions.CurrentSession.Id).Data;
            Assert.Equal(annotationId, saved.Annotations[0].Id);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, saved.SharedScreenshots[0].Uri)));
            AnnotationData annotation = sessions.LoadAnnotation(saved, annotationId).Data;
            Assert.Equal(new Vector2(3, 4), annotation.Lines[0].points[1]);
            // An unknown id gives a result with HasError set instead of throwing.
            Assert.True(sessions.LoadSession("none").HasError);
        }
    }
}
