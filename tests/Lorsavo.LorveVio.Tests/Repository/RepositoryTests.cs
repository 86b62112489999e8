/*
 * Tests for resource loading: the default file repository reading local and bundled folders,
 * loading through zip archives, saving, listing and deleting, localized and video-extension
 * variants, id filters, and the meta repository that tries several repositories in turn. All run
 * on RepositoryFixture, whose repositories are built fresh for each test, and wait on promises
 * through its Wait helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UI.VideoPlayer;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Repository
{
    public class RepositoryTests : RepositoryFixture
    {
        // Job 24
        [Fact]
        public void DefaultRepositoryLoadsEachTypeFromLocalAndBundledFoldersAndCaches()
        {
            // Text goes to the local folder, the rest to the bundled one; the video file holds
            // plain text, since only its path is checked.
            Put(Local("texts/a.txt"), "local text");
            Put(Bundled("img/b.png"), Png);
            Put(Bundled("clip.mp4"), "not decoded");
            Put(Bundled("models.bundle"), "AssetBundle\nassets/models/cube.prefab\n");

            Assert.Equal("local text", Wait(repository.LoadText("texts/a.txt")));
            var texture = Wait(repository.LoadTexture("img/b.png"));
            Assert.Equal(1, texture.width);
            Assert.EndsWith("repo/img/b.png", texture.name);
            // A second load returns the cached texture instance.
            Assert.Same(texture, Wait(repository.LoadTexture("img/b.png")));
            Assert.Equal(1f, Wait(repository.LoadSprite("img/b.png")).rect.width);
            var video = (Unity56Video)Wait(repository.LoadVideo("clip.movie"));
            Assert.StartsWith("file://", video.FilePath);
            Assert.EndsWith("repo/clip.mp4", video.FilePath);
            Assert.Equal(new[] { "assets/models/cube.prefab" }, Wait(repository.LoadAssetBundle("models.bundle")).GetAssetNames());

            // The error names the id and the local path that was tried.
            var error = WaitError(repository.LoadText("missing.txt"));
            Assert.Contains("Resource-file not found for resourceId missing.txt", error.Message);
            Assert.Contains("File not found: " + Application.persistentDataPath + "/missing.txt", error.Message);
        }

        [Fact]
        public void LocalFileOverridesBundledOneAndForceReloadReadsAgain()
        {
            Put(Bundled("a.txt"), "bundled");
            // The bundled text is loaded and cached first.
            Assert.Equal("bundled", Wait(nonLocalized.LoadText("a.txt")));
            Put(Local("a.txt"), "local");
            // The caches hold their entries weakly: the test holds the load, as a user would.
            var held = nonLocalized.LoadText("a.txt", true, true);
            // A first argument of true reads the file again past the cache, now finding the local
            // override; that result is what later plain loads return.
            Assert.Equal("local", Wait(held));
            File.WriteAllText(Local("a.txt"), "changed");
            // A plain load returns the cached "local" although the file has changed.
            Assert.Equal("local", Wait(nonLocalized.LoadText("a.txt")));
            Assert.Equal("changed", Wait(nonLocalized.LoadText("a.txt", true, false)));
            // Keeps held reachable until here, so its cache entry stays in place for the checks
            // above.
            GC.KeepAlive(held);
        }

        [Fact]
        public void RepositoryWithoutLoadersThrows()
        {
            var bare = FileRepository.Create(unity, new LocalUrlBuilder());
            // A repository with no loaders throws at once rather than returning a rejected
            // promise.
            var e = Assert.Throws<ResourceException>(() => bare.LoadText("a.txt", false, true));
            Assert.Contains("Resource loader not registered for resource a.txt", e.Message);
        }

        // Job 25
        [Fact]
        public void ArchiveEntriesLoadAsTextTextureSpriteAndStream()
        {
            Directory.CreateDirectory(Bundled("pack"));
            using (var zip = new ZipArchive(File.Create(Bundled("pack/content.zip")), ZipArchiveMode.Create))
            {
                using (var w = new StreamWriter(zip.CreateEntry("inner/readme.txt").Open())) w.Write("zipped");
                using (var s = zip.CreateEntry("inner/pic.png").Open()) s.Write(Png, 0, Png.Length);
            }
            // A copy with the .mls extension in the local folder is also read as an archive.
            File.Copy(Bundled("pack/content.zip"), Local("slides.mls"));

            // An id runs through the archive file and on to an entry path inside it.
            Assert.Equal("zipped", Wait(repository.LoadText("pack/content.zip/inner/readme.txt")));
            Assert.Equal(1, Wait(repository.LoadTexture("pack/content.zip/inner/pic.png")).width);
            Assert.Equal(1, Wait(repository.LoadSprite("slides.mls/inner/pic.png")).texture.height);
            // LoadStream opens the entry synchronously; LoadStreamAsync delivers it through a
            // promise.
            using (var reader = new StreamReader(repository.LoadStream("slides.mls/inner/readme.txt", ResourceType.Any)))
                Assert.Equal("zipped", reader.ReadToEnd());
            using (var reader = new StreamReader(Wait(repository.LoadStreamAsync("slides.mls/inner/readme.txt", ResourceType.Any))))
                Assert.Equal("zipped", reader.ReadToEnd());
            // A file that is no archive fails alike each time.
            Put(Bundled("bad.zip"), "no archive");
            // The ZipException is thrown directly by LoadStream, not delivered as a rejection.
            for (int i = 0; i < 2; i++)
                Assert.Throws<ICSharpCode.SharpZipLib.Zip.ZipException>(() => repository.LoadStream("bad.zip/a.txt", ResourceType.Any));

            // A missing entry and a missing archive both reject.
            Assert.Contains("Can not find zipped resource with the id 'pack/content.zip/inner/none.txt'",
                WaitError(repository.LoadText("pack/content.zip/inner/none.txt")).Message);
            Assert.True(WaitError(repository.LoadText("none.zip/a.txt")) != null);
            // Neither an archive name with no entry path nor a .zip with no name before it counts
            // as a zip resource.
            Assert.False(ZipResourceReader.IsZipResource("a.zip"));
            Assert.False(ZipResourceReader.IsZipResource(".zip/a"));
        }

        // Job 26
        [Fact]
        public void StreamsSaveLoadDeleteAndFoldersList()
        {
            // The default repository saves into the local folder and is not remote.
            Assert.True(repository.CanSaveResources);
            Assert.Equal(Application.persistentDataPath, repository.RootPath);
            Assert.False(repository.IsRemote);

            repository.SaveStream("notes/n1.txt", new MemoryStream(new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Local("notes/n1.txt")));
            using (var s = repository.LoadStream("notes/n1.txt", ResourceType.Any)) Assert.Equal(3, s.Length);
            // GetFilePath answers with the local path when that file exists, else the bundled path
            // with forward slashes, else null.
            Assert.Equal(Application.persistentDataPath + "/notes/n1.txt", repository.GetFilePath("notes/n1.txt"));
            Put(Bundled("notes/b.xml"), "<b/>");
            Assert.Equal(Bundled("notes/b.xml").Replace('\\', '/'), repository.GetFilePath("notes/b.xml"));
            Assert.Null(repository.GetFilePath("notes/none.txt"));
            // With these arguments the non-localized repository returns the local path even though
            // no file exists.
            Assert.Equal(Application.persistentDataPath + "/notes/none.txt", nonLocalized.GetFilePath("notes/none.txt", false, ResourceType.Any));

            repository.SaveStream("notes/n2.xml", new MemoryStream(new byte[0]));
            repository.SaveStream("notes/sub/n3.xml", new MemoryStream(new byte[0]));
            // Listing covers only direct children, so sub/n3.xml is left out.
            Assert.Equal(new[] { "notes/n2.xml" }, repository.GetResourceList("notes", "*.xml"));
            // The true flag brings nested children and the pattern drops n1.txt; the folder sub is
            // listed before the file n2.xml.
            var tree = repository.GetFileSystemObject("notes", true, @"^(n\d\.xml|sub)$");
            Assert.Equal("notes", tree.ResourceId);
            Assert.Equal(new[] { "notes/sub", "notes/n2.xml" }, tree.Children.Select(c => c.ResourceId).ToArray());
            Assert.Equal("notes/sub/n3.xml", tree.Children[0].Children.Single().ResourceId);
            Assert.Null(repository.GetFileSystemObject("none"));

            // A plain file repository lists the folder asynchronously; the default repository
            // rejects the same request with a null error.
            var list = Wait(FileRepository.Create(unity, new LocalUrlBuilder()).GetResourceListAsync("notes", false));
            Assert.Contains(list, e => e.name == "n1.txt");
            Assert.True(WaitError(repository.GetResourceListAsync("notes", false)) == null);
            // A missing folder and an unreachable remote each reject with their own message.
            Assert.Contains("Directory does not exist", WaitError(FileRepository.Create(unity, new LocalUrlBuilder()).GetResourceListAsync("none", true)).Message);
            Assert.Contains("Can not list the remote folder: notes",
                WaitError(FileRepository.Create(unity, new RemoteUrlBuilder("http://127.0.0.1:1")).GetResourceListAsync("notes", false)).Message);

            repository.DeleteResource("notes/n1.txt");
            Assert.False(File.Exists(Local("notes/n1.txt")));
            // Loading a deleted resource yields null rather than throwing.
            Assert.Null(repository.LoadStream("notes/n1.txt", ResourceType.Any));
        }

        [Fact]
        public void BundledRepositoryIsReadOnly()
        {
            var bundled = FileRepository.Create(unity, new LocalUrlBuilder(LocalUrlBuilder.RootReference.StreamingAssetPath, RepositoryUtils.BundledRepoFolder));
            Assert.False(bundled.CanSaveResources);
            // Saving into the read-only bundled repository writes nothing and does not throw.
            bundled.SaveStream("x.txt", new MemoryStream(new byte[] { 1 }));
            Assert.False(File.Exists(Bundled("x.txt")));
            Assert.False(new MetaRepository().CanSaveResources);
            Assert.True(FileRepository.Create(unity, new RemoteUrlBuilder("http://127.0.0.1:1")).IsRemote);
        }

        // Job 27
        [Fact]
        public void SelectorTriesLocalizedVariantFirstAndMetaFallsBack()
        {
            Put(Bundled("de/title.txt"), "Titel");
            Put(Bundled("title.txt"), "Title");
            Put(Local("other.txt"), "other");
            // The German culture makes the default repository pick de/title.txt, while the
            // non-localized one reads title.txt.
            Assert.Equal("Titel", Wait(repository.LoadText("title.txt")));
            Assert.Equal("Title", Wait(nonLocalized.LoadText("title.txt")));
            // With no localized variant the plain local file is found.
            Assert.Equal("other", Wait(repository.LoadText("other.txt")));
            using (var s = new StreamReader(repository.LoadStream("title.txt", ResourceType.Text))) Assert.Equal("Titel", s.ReadToEnd());
            Assert.EndsWith("de/title.txt", repository.GetFilePath("title.txt", true, ResourceType.Text));

            Put(Local("film.mp4"), "x");
            // The .movie, .video, .ogv and .mp4 ids all resolve to the same film.mp4.
            foreach (var id in new[] { "film.movie", "film.video", "film.ogv", "film.mp4" })
                Assert.EndsWith("/film.mp4", ((Unity56Video)Wait(repository.LoadVideo(id))).FilePath);
            using (var s = nonLocalized.LoadStream("film.movie", ResourceType.Video)) Assert.Equal(1, s.Length);
            // The match is case-sensitive: the upper-case .OGV is left unchanged.
            Assert.Equal("film.OGV", ExtensionReplacer.GetFor(ExtensionReplacer.DefaultVideoFrom, ".mp4")("film.OGV", ResourceType.Video));
        }

        [Fact]
        public void IdFilterAppliesByType()
        {
            var filter = new ResourceIdFilter();
            filter.AddFilterFunc((id, t) => id + ".b", ResourceType.Texture | ResourceType.Sprite);
            filter.AddFilterFunc((id, t) => "a/" + id, ResourceType.Texture, true);
            // Texture matches both functions, Sprite only the first.
            Assert.Equal("a/x.b", filter.Process("x", ResourceType.Texture));
            Assert.Equal("x.b", filter.Process("x", ResourceType.Sprite));
            Assert.Equal("x", filter.Process("x", ResourceType.Text));
            // A type with a flag outside a function's mask gets none applied, and Video is in
            // neither mask.
            Assert.Equal("x", filter.Process("x", ResourceType.Texture | ResourceType.Video));
            Assert.True(ResourceTypeExtension.HasFlag(ResourceType.Text | ResourceType.Video, ResourceType.Video));
            Assert.False(ResourceTypeExtension.HasFlag(ResourceType.Text, ResourceType.Video));
        }

        [Fact]
        public void MetaRepositoryChainsPendingLoadsAndCollectsErrors()
        {
            RejectDelegate reject = null;
            var first = new FakeRepository(Promise<string>.Create((res, rej) => reject = rej));
            var second = new FakeRepository(Promise.Resolved("from second"));
            var meta = new MetaRepository();
            meta.Register(second);
            meta.Register(first, true);
            // The repository registered with true is tried first; its load is pending, so the meta
            // load waits.
            var p = ((IRepository)meta).LoadText("a");
            Assert.False(p.IsDone);
            reject(new Exception("first failed"));
            // Once the first rejects, the second's resolved text is there at once, with no engine
            // step.
            Assert.Equal("from second", p.Data);

            var failing = new MetaRepository();
            failing.Register(new FakeRepository(Promise.Rejected<string>(new Exception("e1"))));
            failing.Register(new FakeRepository(Promise.Rejected<string>(new Exception("e2"))));
            var error = ((IRepository)failing).LoadText("b").Error;
            // When every repository rejects, the error is a PromiseRejectException carrying each
            // message.
            Assert.IsType<PromiseRejectException>(error);
            Assert.Contains("e1", error.Message);
            Assert.Contains("e2", error.Message);
            // With nothing registered the load fails.
            Assert.True(((IRepository)new MetaRepository()).LoadText("c").HasError);
        }

        /// <summary>
        /// Lists IRepository again, so interface calls of LoadText with an id and two flags reach
        /// the new method below, which returns the given promise for any id.
        /// </summary>
        class FakeRepository : MetaRepository, IRepository
        {
            readonly IPromise<string> text;
            public FakeRepository(IPromise<string> text) { this.text = text; }
            public new IPromise<string> LoadText(string id, bool a, bool b) { return text; }
        }
    }
}
