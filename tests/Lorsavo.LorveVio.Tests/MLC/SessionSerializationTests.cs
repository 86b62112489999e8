/*
 * Round-trip tests for the JSON session serialization and its converters. Rewound runs a writer
 * into a MemoryStream and resets Position to 0, so the matching reader starts at the first byte.
 * The tests cover sessions with annotations and shared screenshots, and session entries including
 * the SlideshowPageEntry subclass. They also cover annotation drawings, and dialog timestamps
 * stored as Unix milliseconds. The last test checks that reading an entry whose action type is not
 * an ActionType member throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lorsavo.LorveVio.MLC.Annotation;
using Lorsavo.LorveVio.MLC.Annotation.TextBoxManager;
using Lorsavo.LorveVio.MLC.Session;
using Lorsavo.LorveVio.MLC.Session.Json;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.MLC
{
    public class SessionSerializationTests
    {
        readonly JsonSessionSerialization serialization = new JsonSessionSerialization();

        MemoryStream Rewound(Action<Stream> write)
        {
            var stream = new MemoryStream();
            write(stream);
            // Without rewinding, the reader would start at the end of what was written and find
            // nothing.
            stream.Position = 0;
            return stream;
        }

        [Fact]
        public void SessionWithAnnotationsScreenshotsAndEntriesReadsBack()
        {
            var session = new Session("s1") { Version = 3, Notes = "notes", SessionEntriesId = "e1", SessionDialogId = "d1" };
            session.Annotations.Add(new SessionAnnotation("a1") { Name = "first", AnnotatedScreenId = "screen" });
            session.SharedScreenshots.Add(new SessionSharedScreenshot("file:///shot.png"));
            var entries = new SessionEntries("e1");
            // The timestamp has 678 milliseconds, so the round trip must keep millisecond
            // precision.
            entries.Add(new SessionEntry("s1", new DateTime(2026, 1, 2, 3, 4, 5, 678), "Scene", "scene-1", ActionType.Show) { Message = "m" });
            entries.Add(new SlideshowPageEntry("s1", "Slideshow", "show-1", ActionType.Custom, 4));

            var readSession = serialization.ReadSession(Rewound(s => serialization.WriteSession(s, session)));
            var readEntries = serialization.ReadSessionEntries(Rewound(s => serialization.WriteSessionEntries(s, entries)));

            Assert.Equal(".json", serialization.FileExtension);
            Assert.Equal(new object[] { 3, "s1", "notes", "e1", "d1" },
                new object[] { readSession.Version, readSession.Id, readSession.Notes, readSession.SessionEntriesId, readSession.SessionDialogId });
            Assert.Equal("first", readSession.Annotations[0].Name);
            Assert.Equal("screen", readSession.Annotations[0].AnnotatedScreenId);
            Assert.Equal("file:///shot.png", readSession.SharedScreenshots[0].Uri);
            Assert.Equal("e1", readEntries.Id);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, 678), readEntries.Entries[0].Timestamp);
            Assert.Equal(ActionType.Show, readEntries.Entries[0].ActionType);
            Assert.Equal("m", readEntries.Entries[0].Message);
            Assert.Equal("show-1", readEntries.Entries[1].Id);
            Assert.Equal(ActionType.Custom, readEntries.Entries[1].ActionType);
        }

        [Fact]
        public void SlideshowPageEntryRecordConvertsBackToASlideshowPageEntry()
        {
            var entries = new SessionEntries("e1");
            entries.Add(new SlideshowPageEntry("s1", "Slideshow", "show-1", ActionType.Custom, 4));

            // Calls the converters directly, without a stream, to check that the record still
            // comes back as a SlideshowPageEntry with its page number of 4.
            var read = JsonSessionEntries.ConvertFromJson(JsonSessionEntries.ConvertToJson(entries));

            Assert.Equal(4, Assert.IsType<SlideshowPageEntry>(read.Entries[0]).PageNumber);
        }

        [Fact]
        public void AnnotationLinesReadBackBlackWithTheirTextBoxes()
        {
            var annotation = new SessionAnnotationData("a1")
            {
                ScreenshotId = "shot",
                AnnotationData = new AnnotationData
                {
                    Lines = new List<AnnotationLine> { new AnnotationLine(new List<Vector2> { new Vector2(1, 2), new Vector2(3, 4) }, Color.red) },
                    TextBoxes = new List<TextBoxData> { new TextBoxData { Text = "note", Position = new Vector2(5, 6) } }
                }
            };

            var read = serialization.ReadSessionAnnotation(Rewound(s => serialization.WriteSessionAnnotation(s, annotation)));

            Assert.Equal("shot", read.ScreenshotId);
            Assert.Equal(new[] { new Vector2(1, 2), new Vector2(3, 4) }, read.AnnotationData.Lines[0].points);
            // The line was written red and is expected to read back black; only its points keep
            // their values.
            Assert.Equal(Color.black, read.AnnotationData.Lines[0].color);
            Assert.Equal("note", read.AnnotationData.TextBoxes[0].Text);
        }

        [Fact]
        public void DialogTimesTravelAsUnixMilliseconds()
        {
            // The creation time is one second after the Unix epoch in UTC, so the JSON field must
            // hold 1000.
            var dialog = new SessionDialog { MeetingDataId = 7, CreatedAtUtcTimestamp = new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc), Instances = new List<SessionDialogInstance> { new SessionDialogInstance { ComponentId = 9 } } };

            var json = JsonSessionDialog.ConvertToJson(dialog);
            // The JSON object also passes through JsonUtility text and back, so the millisecond
            // field must survive Unity's serializer.
            var read = JsonSessionDialog.ConvertFromJson(JsonUtility.FromJson<JsonSessionDialog>(JsonUtility.ToJson(json)));

            Assert.Equal(1000, json.createdAtUtcTimestamp);
            Assert.Equal(dialog.CreatedAtUtcTimestamp, read.CreatedAtUtcTimestamp);
            Assert.Equal(9, read.Instances[0].ComponentId);
        }

        [Fact]
        public void UnknownActionTypeIsRefused()
        {
            // "Jump" is not an ActionType member.
            var json = "{\"Id\":\"e\",\"Entries\":[{\"SessionId\":\"s\",\"Timestamp\":\"2026-01-02T03:04:05.678Z\",\"ActionType\":\"Jump\"}]}";

            Assert.Throws<ArgumentException>(() => serialization.ReadSessionEntries(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(json))));
        }
    }
}
