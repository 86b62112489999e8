using System;
using System.Collections.Generic;
using System.IO;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.Serialization;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Repository
{
    // Temp application folders, the frame loop and the repositories as the setup registers them:
    // writable local (persistent data), bundled (streaming assets/repo), a meta repository over both.
    public class RepositoryFixture : IDisposable
    {
        public static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        protected readonly string root;
        protected readonly IUnityProvider unity;
        protected readonly IRepository repository;
        protected readonly IRepository nonLocalized;
        protected readonly IRepository writable;

        public RepositoryFixture()
        {
            Host.Reset();
            root = Path.Combine(Path.GetTempPath(), "lv-test-" + Guid.NewGuid().ToString("N"));
            Host.SetPaths(root);
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, RepositoryUtils.BundledRepoFolder));
            unity = UnityProvider.Create(new GameObject("setup").AddComponent<MonoBehaviour>());

            var local = FileRepository.Create(unity, new LocalUrlBuilder(LocalUrlBuilder.RootReference.PersistentDataPath));
            FileRepository.RegisterLocalWWWLoaders(local);
            writable = local;
            var bundled = FileRepository.Create(unity,
                new LocalUrlBuilder(LocalUrlBuilder.RootReference.StreamingAssetPath, RepositoryUtils.BundledRepoFolder));
            FileRepository.RegisterLocalWWWLoaders(bundled);
            var meta = new MetaRepository();
            meta.Register(local);
            meta.Register(bundled);
            var filter = new ResourceIdFilter();
            filter.AddFilterFunc(ExtensionReplacer.GetFor(ExtensionReplacer.DefaultVideoFrom, ExtensionReplacer.DefaultVideoTo), ResourceType.Video);
            meta.SetResourceIdFilter(filter);
            nonLocalized = meta;
            repository = new ResourceSelector(meta, ResourceType.Text | ResourceType.Texture | ResourceType.Sprite | ResourceType.Video | ResourceType.AssetBundle,
                new List<Func<string, string>> { id => "de/" + id, id => id });
            IoCContainer.Initialize(c =>
            {
                c.Register<IUnityProvider>(unity);
                c.Register<IRepository>(repository);
                c.Register<IRepository>(nonLocalized, "non-localized");
                c.Register(new ConfigProvider(repository));
                c.Register(new Lorsavo.LorveVio.Core.Settings.Settings(nonLocalized, "settings.xml"));
            });
        }

        public virtual void Dispose()
        {
            Host.Reset();
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        protected static string Local(string id) { return Path.Combine(Application.persistentDataPath, id); }
        protected static string Bundled(string id) { return Path.Combine(Path.Combine(Application.streamingAssetsPath, RepositoryUtils.BundledRepoFolder), id); }

        protected static string Put(string path, string text) { return Put(path, System.Text.Encoding.UTF8.GetBytes(text)); }

        protected static string Put(string path, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            return path;
        }

        protected static T Wait<T>(IPromise<T> promise)
        {
            for (int i = 0; i < 1000 && !promise.IsDone; i++) { Host.Step(); System.Threading.Thread.Sleep(2); }
            Assert.True(promise.IsDone, "promise still pending");
            if (promise.HasError) throw promise.Error;
            return promise.Data;
        }

        protected static Exception WaitError<T>(IPromise<T> promise)
        {
            for (int i = 0; i < 1000 && !promise.IsDone; i++) { Host.Step(); System.Threading.Thread.Sleep(2); }
            Assert.True(promise.HasError, "promise did not reject");
            return promise.Error;
        }
    }
}
