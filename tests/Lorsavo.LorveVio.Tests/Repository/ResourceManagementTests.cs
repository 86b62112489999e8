/*
 * Checks how repository resources are shared and freed, using the fixture's Put, Local, Bundled
 * and Wait helpers and Host frame steps. A ResourceLoader hands out one promise per id and counts
 * references to it. When the count reaches zero, the resource goes to a cache. A timestamped cache
 * destroys unused entries only when swept, while DestroyImmediateCache destroys them on release.
 * The tests also cover a group loader that releases all its loads at once, and asset bundles that
 * unload when destroyed or when finalized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Repository;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Repository
{
    public class ResourceManagementTests : RepositoryFixture
    {
        // Job 28
        [Fact]
        public void LoaderCountsLoadsReusesThePromiseAndHandsTheLastReleaseToTheCache()
        {
            Put(Local("a.png"), Png);
            var destroyed = new List<string>();
            // The destroy callback goes through ResourceLoader<Texture>.DestroyResource, which
            // passes the texture to the lambda, so the list records the name of each texture
            // destroyed.
            var cache = new TimestampCache<IPromise<Texture>>((id, p) => ResourceLoader<Texture>.DestroyResource(id, p, t => destroyed.Add(t.name)));
            var loader = new ResourceLoader<Texture>(cache, id => repository.LoadTexture(id, false, false));
            var manager = new ResourceManager();
            manager.RegisterResourceLoader(loader);
            int sweeps = 0;
            manager.RemoveUnusedResourcesEvent += (s, e) => sweeps++;

            // Both loads of "a.png" add a reference and return the same promise, so it takes two
            // releases before the resource becomes unused.
            var first = manager.GetResourceLoader<Texture>().LoadResource("a.png");
            Assert.Same(first, loader.LoadResource("a.png"));
            Assert.NotNull(Wait(first));
            // One reference is still held, so nothing is marked unused yet.
            loader.ReleaseResource("a.png");
            Assert.Equal(0, cache.UnusedResourcesCount);
            // The last release moves the promise into the cache's unused set instead of destroying
            // it.
            loader.ReleaseResource("a.png");
            Assert.Equal(1, cache.UnusedResourcesCount);
            manager.LogUsedResources();
            // The sweep raises RemoveUnusedResourcesEvent once and destroys the one unused
            // texture, whose name is its path. The loader then no longer has the id.
            manager.RemoveUnusedResources();
            Assert.Equal(1, sweeps);
            Assert.Single(destroyed);
            Assert.EndsWith("/a.png", destroyed[0]);
            Assert.False(loader.HasResource("a.png"));
            // Only Texture has a registered loader, so asking for Sprite gives null.
            Assert.Null(manager.GetResourceLoader<Sprite>());
        }

        [Fact]
        public void CachesDestroyAsWritten()
        {
            var destroyed = new List<string>();
            // The three releases are spaced 5 ms apart and in the order 1, 3, 2; "2" is released
            // twice.
            var timed = new TimestampCache<string>((id, r) => destroyed.Add(r));
            foreach (var id in new[] { "1", "2", "3" }) timed.AddResource(id, "r" + id);
            timed.ReleaseResource("1");
            System.Threading.Thread.Sleep(5);
            timed.ReleaseResource("3");
            System.Threading.Thread.Sleep(5);
            timed.ReleaseResource("2");
            timed.ReleaseResource("2");
            // Getting "3" after it was released takes it back out of the unused set, so the sweep
            // below spares it.
            Assert.Equal("r3", timed.GetResource("3"));
            // Releasing an id that was never added does not throw.
            timed.ReleaseResource("never added");
            // Only "1" and "2" are destroyed, each exactly once despite the double release of "2",
            // in the order they were released.
            timed.RemoveUnusedResources(5);
            Assert.Equal(new[] { "r1", "r2" }, destroyed);
            Assert.Equal(new[] { "3" }, timed.GetResources().ToArray());
            // A release after destruction has nothing left to destroy, so the count stays at 2.
            timed.ReleaseResource("1");
            timed.RemoveUnusedResources(5);
            Assert.Equal(2, destroyed.Count);

            destroyed.Clear();
            var immediate = new DestroyImmediateCache<string>((id, r) => destroyed.Add(r));
            immediate.AddResource("x", "rx");
            immediate.ReleaseResource("x");
            // The first release destroyed "x"; the second one destroys nothing more, and nothing
            // waits in the unused set.
            immediate.ReleaseResource("x");
            Assert.Equal(new[] { "rx" }, destroyed);
            Assert.Equal(0, immediate.UnusedResourcesCount);

            var counter = new ReferenceCounter();
            // RemoveReference returns true only while references remain after the removal. Here it
            // goes 2 → 1 gives true, 1 → 0 gives false, and an id at zero stays at zero.
            Assert.False(counter.RemoveReference("none"));
            counter.AddReference("a");
            counter.AddReference("a");
            Assert.True(counter.RemoveReference("a"));
            Assert.False(counter.RemoveReference("a"));
            Assert.False(counter.RemoveReference("a"));
            Assert.Equal(0, counter.GetReferenceCount("a"));
        }

        [Fact]
        public void GroupLoaderReleasesEveryLoad()
        {
            var released = new List<string>();
            // The factory resolves at once, so Data can be read without waiting, and the cache
            // records each id as it is destroyed.
            var loader = new ResourceLoader<string>(new DestroyImmediateCache<IPromise<string>>((id, p) => released.Add(id)),
                id => Promise.Resolved(id.ToUpper()));
            var group = new ResourceGroupLoader<string>(loader);
            Assert.Equal("A", group.LoadResource("a").Data);
            group.LoadResource("a");
            group.LoadResource("b");
            // "a" was loaded twice, so both of its references have to be released for it to reach
            // the cache. Each id is reported once, in load order.
            group.ReleaseAllResources();
            Assert.Equal(new[] { "a", "b" }, released);
        }

        // Job 29
        [Fact]
        public void TestAssetBundleInstantiatesTheFirstAssetAsChild()
        {
            // The bundle text lists two prefab paths, and the behaviour instantiates the first of
            // them.
            Put(Bundled("bundles/scene.unity3d"), "AssetBundle\nassets/prefabs/Cube.prefab\nassets/prefabs/sphere.prefab\n");
            var go = new GameObject("test");
            go.SetActive(false);
            var behaviour = go.AddComponent<TestAssetBundle>();
            // resourceId is private and must be set while the object is inactive, so the behaviour
            // sees it when it starts on SetActive(true).
            typeof(TestAssetBundle).GetField("resourceId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(behaviour, "bundles/scene.unity3d");
            go.SetActive(true);
            Host.Step();
            Assert.Equal(1, go.transform.childCount);
            // The clone's name is the lower-cased file name of the first asset plus "(Clone)".
            Assert.Equal("cube(Clone)", go.transform.GetChild(0).name);

            behaviour.isUpdate = true;
            Host.Step();
            // One frame with isUpdate set is enough for the behaviour to handle the flag and clear
            // it.
            Assert.False(behaviour.isUpdate);
        }

        [Fact]
        public void AssetBundleResourceListsLoadsAndUnloads()
        {
            Put(Bundled("b.bundle"), "AssetBundle\nassets/a.prefab\n");
            Put(Bundled("bad.bundle"), "no bundle");
            var bundle = Wait(repository.LoadAssetBundle("b.bundle"));
            // Contains matches an asset by its short name, not by its full path.
            Assert.True(bundle.Contains("a"));
            Assert.False(bundle.Contains("b"));
            var asset = bundle.LoadAsset<GameObject>("assets/a.prefab");
            Assert.Same(asset, bundle.GetFirstAsset());
            // Destroying the resource disposes it and destroys assets loaded from it, so Unity's
            // == null check holds for the prefab.
            AssetBundleResource.Destroy(bundle);
            Assert.True(bundle.IsDisposed);
            Assert.True(asset == null);
            // A destroyed bundle is not reused; a new load builds a new resource.
            Assert.NotSame(bundle, Wait(repository.LoadAssetBundle("b.bundle")));
            // The converter's error rejects the load.
            Assert.Contains("Loaded AssetBundle is null", WaitError(repository.LoadAssetBundle("bad.bundle")).Message);
        }

        [Fact]
        public void CollectedAssetBundleResourceUnloadsOnTheMainThread()
        {
            var bundle = AssetBundle.LoadFromMemory(System.Text.Encoding.UTF8.GetBytes("AssetBundle\nassets/a.prefab\n"));
            // Made and dropped on another thread, so no stale slot of this stack holds it.
            var maker = new System.Threading.Thread(() => new AssetBundleResource("a.bundle", bundle));
            maker.Start();
            maker.Join();
            // The finalizer of the dropped AssetBundleResource runs here, but the unload waits for
            // the main thread.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Single(bundle.GetAllAssetNames());
            // The host frame runs the queued unload, which empties the bundle.
            Host.Step();
            Assert.Empty(bundle.GetAllAssetNames());
        }
    }
}
