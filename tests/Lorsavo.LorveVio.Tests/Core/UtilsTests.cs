/*
 * Tests general utilities: listing, diffing and moving files to mirror a folder, zipping and
 * unzipping with rejection of entries that climb out of the target, and XML serialization. It also
 * covers a properties parser, string, path and math extensions, small containers, a run-once lock,
 * and helpers for reflection and struct marshalling. Test files are written below Root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Lorsavo.LorveVio.Core.Utils;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Lorsavo.LorveVio.Tests.Core
{
    public class UtilsTests : EngineTest
    {
        /// <summary>
        /// Public fields and the default constructor let XmlUtils serialize it, and the container
        /// tests reuse it as a plain reference item.
        /// </summary>
        public class Config
        {
            public string Name;
            public int Count;
        }

        /// <summary>
        /// Sequential layout keeps Id before Kind in the marshalled bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct Header
        {
            public int Id;
            public short Kind;
        }

        /// <summary>
        /// Writes text to a path relative to Root, creating its folders first, and returns the full
        /// path.
        /// </summary>
        string Write(string relative, string text)
        {
            var path = Path.Combine(Root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void FileStatsDiffAndMoveMirrorAFolder()
        {
            Write("server/a.txt", "aaa");
            Write("server/sub/b.txt", "bb");
            Write("server/sub/new.txt", "n");
            Write("local/a.txt", "a");
            Write("local/sub/b.txt", "bb");
            Write("local/old.txt", "o");
            var server = FileUtils.GetFileStatListLocal(Path.Combine(Root, "server"), true);
            var local = FileUtils.GetFileStatListLocal(Path.Combine(Root, "local"), true);
            var changes = new List<FileUtils.FilePathChangeEntry>();

            // Server has a.txt (3 bytes), sub/b.txt (2) and sub/new.txt (1). Local has a 1-byte
            // a.txt, the same sub/b.txt and old.txt. The diff must mark a.txt changed, sub/new.txt
            // added and old.txt deleted, and return 3 + 1 = 4 bytes, while the whole server list
            // sums to 6.
            var size = FileUtils.CreateDiff(server, local, ref changes);

            Assert.Equal(4, size);
            Assert.Equal(6, FileUtils.CalculateSizeSum(server));
            Assert.Equal(new[] { "a.txt Changed", "sub/new.txt Added", "old.txt Deleted" },
                changes.Select(c => c.path.Replace('\\', '/') + " " + c.changeState));
            // A same-named entry marked as a directory must make CreateDiff throw.
            Assert.Throws<Exception>(() => FileUtils.CreateDiff(server, new List<FileUtils.FileStatEntry> { new FileUtils.FileStatEntry { name = "a.txt", isDir = true } }, ref changes));

            // The three server files move into local, overwriting a.txt, and no files remain in
            // the server tree.
            var moved = FileUtils.MoveFiles(Path.Combine(Root, "server"), Path.Combine(Root, "local"));
            Assert.Equal(3, moved.Length);
            Assert.Equal("aaa", File.ReadAllText(Path.Combine(Root, "local/a.txt")));
            Assert.Equal("n", File.ReadAllText(Path.Combine(Root, "local/sub/new.txt")));
            Assert.Empty(Directory.GetFiles(Path.Combine(Root, "server"), "*", SearchOption.AllDirectories));
            Write("server/sub/c.txt", "c");
            // A trailing separator on the source must still map sub/c.txt to local/sub/c.txt.
            FileUtils.MoveFiles(Path.Combine(Root, "server") + Path.DirectorySeparatorChar, Path.Combine(Root, "local"));
            Assert.Equal("c", File.ReadAllText(Path.Combine(Root, "local/sub/c.txt")));
            // 1536 / 1024 = 1.5, so the result is "1.5 KB".
            Assert.Equal("1.5 KB", FileUtils.BytesToHumanReadable(1536));
        }

        [Fact]
        public void ZipRoundTripsAFolderAndRefusesEntriesOutsideTheTarget()
        {
            Write("content/one.txt", "1");
            Write("content/dir/two.txt", "2");
            var zip = new MemoryStream();

            ZipUtils.ZipFile(zip, Path.Combine(Root, "content"));
            zip.Position = 0;
            var names = ZipUtils.ListContent(zip);
            zip.Position = 0;
            ZipUtils.UnzipFile(zip, Path.Combine(Root, "out"));

            // Entry names use forward slashes and keep the subfolder path.
            Assert.Equal(new[] { "dir/two.txt", "one.txt" }, names.OrderBy(n => n));
            Assert.Equal("2", File.ReadAllText(Path.Combine(Root, "out/dir/two.txt")));

            var evil = new MemoryStream();
            // IsStreamOwner = false keeps the MemoryStream open after the zip writer is disposed,
            // so it can be rewound and read.
            using (var output = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(evil) { IsStreamOwner = false })
            {
                // An entry whose name starts with "../" must make UnzipFile throw
                // InvalidDataException.
                output.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry("../escape.txt"));
                output.Write(new byte[] { 1 }, 0, 1);
            }
            evil.Position = 0;
            Assert.Throws<InvalidDataException>(() => ZipUtils.UnzipFile(evil, Path.Combine(Root, "out")));
        }

        [Fact]
        public void XmlUtilsSerializeAndReadBack()
        {
            var file = Path.Combine(Root, "config.xml");
            XmlUtils.Serialize(file, new Config { Name = "n", Count = 2 });

            Assert.Equal(2, XmlUtils.Deserialize<Config>(file).Count);
            Assert.Equal("n", XmlUtils.DeserializeFromStream<Config>(XmlUtils.SerializeAsStream(new Config { Name = "n" })).Name);
            // The second argument names the root element, so XML rooted at "Other" still maps onto
            // Config.
            Assert.Equal(5, XmlUtils.DeserializeFromString<Config>("<Other><Count>5</Count></Other>", "Other").Count);
            // A missing file gives null, not an exception.
            Assert.Null(XmlUtils.Deserialize<Config>(Path.Combine(Root, "missing.xml")));
            Assert.Equal("root", XmlUtils.LoadXmlDocument(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<root/>"))).DocumentElement.Name);
        }

        [Fact]
        public void PropertiesParseCommentsMultiLinesAndBadLines()
        {
            var properties = new Properties();
            // The input covers a comment, a plain pair, a value continued by a trailing backslash
            // (the next line's leading spaces are dropped), a line without '=', a pair with an
            // empty key, and an escaped \n.
            properties.Load("test", "# comment\nkey = value\nlong = first \\\n   second\nbroken line\n = empty key\nescaped = a\\nb\n");

            Assert.Equal("value", properties.GetProperty("key"));
            Assert.Equal("first second", properties.GetProperty("long"));
            Assert.Equal("a\nb", properties.GetProperty("escaped"));
            // The line without '=' and the empty key are skipped, which leaves three keys.
            Assert.Null(properties.GetProperty("broken line"));
            Assert.Equal("d", properties.GetProperty("missing", "d"));
            Assert.Equal(new[] { "escaped", "key", "long" }, properties.GetAllKeys().OrderBy(k => k));
            properties.SetProperty("key", "changed");
            Assert.Contains("key = changed", properties.DumpToString());
        }

        [Fact]
        public void PathAndStringHelpers()
        {
            Assert.Equal("a/b/c", PathUtils.EnsureForwardSeparator("a\\b\\c"));
            Assert.Equal("a/b", PathUtils.CombinePathForward("a", "b"));
            Assert.Equal("x.y.z2", "x.y.z1".ReplaceLastOccurrence("1", "2"));
            Assert.Equal("Hello", "hello".UppercaseFirst());
            // The dash, the space and the '!' are dropped, so "a-b 1!" becomes "ab1".
            Assert.Equal("ab1", "a-b 1!".SanitizeAlphaNum());
            Assert.Equal("a, b", ((IList)new[] { "a", "b" }).Join(", "));
            // Concat appends the second list: 1 + 2 = 3 items.
            Assert.Equal(3, ((IList)new List<int> { 1 }).Concat(new List<int> { 2, 3 }).Count);
            Assert.Equal(2, new Dictionary<string, int>().GetValueOrDefault("k", 2));
            Assert.Equal(4, new[] { 4, 5 }.FirstItem());
            var copy = new MemoryStream();
            new MemoryStream(new byte[] { 1, 2 }).CopyTo(copy);
            Assert.Equal(new byte[] { 1, 2 }, copy.ToArray());
        }

        [Fact]
        public void MathHelpers()
        {
            // AngleFull spans 0 to 360, so swapping the two vectors gives 90 one way and 360 - 90
            // = 270 the other.
            Assert.Equal(90f, Vector2.up.AngleFull(Vector2.right), 3);
            Assert.Equal(270f, Vector2.right.AngleFull(Vector2.up), 3);
            Assert.Equal(0f, Vector3.forward.AngleFull(Vector3.forward), 3);
            Assert.Equal(90f, Vector3.forward.AngleFull(Vector3.right), 3);
            Assert.Equal(270f, Vector3.right.AngleFull(Vector3.forward), 3);
            Assert.Equal(0.25f, MathUtils.GetFractional(2.25f), 5);
            Assert.True(MathUtils.PointInTriangle(Vector2.zero, new Vector2(2, 0), new Vector2(0, 2), new Vector2(0.5f, 0.5f)));
            Assert.False(MathUtils.PointInTriangle(Vector2.zero, new Vector2(2, 0), new Vector2(0, 2), new Vector2(2, 2)));
            // The corners span x 0 to 2 and y 0 to 3, giving a rect at the origin of width 2 and
            // height 3.
            Assert.Equal(new Rect(0, 0, 2, 3), MathUtils.GetBoundingBoxOfTriangle(Vector2.zero, new Vector2(2, 0), new Vector2(1, 3)));
            // About pivot (1,0,0), the offset (1,0,0) turns 90 degrees about y to (0,0,-1), giving
            // (1,0,-1).
            var rotated = MathUtils.RotatePointAroundPivot(new Vector3(2, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 90, 0));
            Assert.True(Vector3.Distance(new Vector3(1, 0, -1), rotated) < 1e-4f);
        }

        [Fact]
        public void SmallContainers()
        {
            // With capacity 2, adding 1, 2 and 3 keeps the newest two, and index 0 is the latest,
            // so the buffer holds 3 then 2.
            var ring = new RingBuffer<Config>(2);
            ring.Add(new Config { Name = "1" });
            ring.Add(new Config { Name = "2" });
            ring.Add(new Config { Name = "3" });
            Assert.Equal(new[] { "3", "2" }, new[] { ring[0].Name, ring[1].Name });

            var created = 0;
            // The inserted item is handed out again, so the factory runs once.
            var pool = new ObjectPool<Config>(() => { created++; return new Config(); });
            var item = pool.GetObject();
            pool.Insert(item);
            Assert.Same(item, pool.GetObject());
            Assert.Equal(1, created);

            var sequence = new TimeSequence<string>();
            sequence.Add(1, "a");
            sequence.Add(2, "b");
            sequence.Add(3, "c");
            // The element at the given time is included, so 2 returns b and c, and 4 lies past the
            // end and returns none.
            Assert.Equal(new[] { "b", "c" }, sequence.FindElementsLaterThan(2).Select(e => e.Data));
            Assert.Empty(sequence.FindElementsLaterThan(4));
        }

        [Fact]
        public void SingleExecutionLockRunsOnceAndNotifiesEveryWaiter()
        {
            var executionLock = new SingleExecutionLock();
            var calls = new List<string>();

            // The first Execute returns true and the second false, yet both actions run, in call
            // order.
            Assert.True(executionLock.Execute(() => calls.Add("first done")));
            Assert.False(executionLock.Execute(() => calls.Add("second done")));
            executionLock.Finished();
            // After Finished, ExecuteOnce skips its first action and runs the second.
            executionLock.ExecuteOnce(() => calls.Add("never"), () => calls.Add("late done"));

            Assert.Equal(new[] { "first done", "second done", "late done" }, calls);
            Assert.True(executionLock.WasExecuted);
        }

        [Fact]
        public void ReflectionAndMarshalHelpers()
        {
            Assert.Equal(typeof(Transform), ReflectionUtils.ResolveType("UnityEngine.Transform"));
            Assert.Contains(typeof(MonoBehaviour), ReflectionUtils.GetAllSubTypesOf<Behaviour>());
            // With the same flag, the derived class also yields the one inherited field.
            Assert.Single(ReflectionUtils.GetFields<ObsoleteAttribute>(typeof(WithMarkedField), true));
            Assert.Single(ReflectionUtils.GetFields<ObsoleteAttribute>(typeof(DerivedFromMarked), true));
            Assert.Equal("Marked", ReflectionUtils.GetMethodsWithAttributeForType(typeof(WithMarkedField), typeof(ObsoleteAttribute), true)[0].Name);

            var bytes = MarshalUtils.ConvertToBytes(new Header { Id = 7, Kind = 2 });
            // The array length equals the struct's marshalled size, and converting back restores
            // Id 7.
            Assert.Equal(MarshalUtils.SizeOf<Header>(), bytes.Length);
            Assert.Equal(7, MarshalUtils.ConvertToStructure<Header>(bytes).Id);
        }

        class WithMarkedField
        {
            [Obsolete] public int marked;
            [Obsolete] public void Marked() { }
        }

        class DerivedFromMarked : WithMarkedField
        {
        }
    }
}
