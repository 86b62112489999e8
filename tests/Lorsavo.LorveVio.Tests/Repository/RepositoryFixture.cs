/*
 * Base class for repository tests that sets up the application folders and services, resolves the
 * injected repositories and Unity provider, and gives helpers to write files and wait on promises.
 * The UI culture is switched for the test and restored in Dispose.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.MLC;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Repository
{
    // Fresh application folders and the services as LorveVioSetup.Initialize registers them; the
    // user's language is German, so the default repository looks into "de/" first.
    public class RepositoryFixture : EngineTest
    {
        /// <summary>
        /// Image bytes that tests write as .png files and load back as textures and sprites.
        /// </summary>
        public static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        /// <summary>
        /// Filled by IoCContainer.BuildUp through its Inject fields; the named one is the
        /// repository registered as "non-localized".
        /// </summary>
        class Consumer
        {
            [Inject] public IRepository Repository;
            [Inject(Name = "non-localized")] public IRepository NonLocalized;
            [Inject] public IUnityProvider Unity;
        }

        /// <summary>
        /// Captured before the constructor changes it, so Dispose can restore it.
        /// </summary>
        readonly CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
        protected readonly IUnityProvider unity;
        protected readonly IRepository repository;
        protected readonly IRepository nonLocalized;

        public RepositoryFixture()
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            Directory.CreateDirectory(Application.persistentDataPath);
            // Bundled("") is the root of the bundled repository folder under streaming assets.
            Directory.CreateDirectory(Bundled(""));
            // Runs from the base constructor, before a derived constructor's own body, so an
            // override can rely only on fields that have initializers.
            BeforeInitialize();
            new GameObject("LorveVioSetup").AddComponent<LorveVioSetup>().Initialize();
            var consumer = new Consumer();
            IoCContainer.Instance.BuildUp(consumer);
            unity = consumer.Unity;
            repository = consumer.Repository;
            nonLocalized = consumer.NonLocalized;
        }

        // Content that must be in place when the setup starts.
        protected virtual void BeforeInitialize() { }

        public override void Dispose()
        {
            Thread.CurrentThread.CurrentUICulture = culture;
            base.Dispose();
        }

        protected static string Local(string id) { return Path.Combine(Application.persistentDataPath, id); }
        protected static string Bundled(string id) { return Path.Combine(Path.Combine(Application.streamingAssetsPath, RepositoryUtils.BundledRepoFolder), id); }

        protected static string Put(string path, string text) { return Put(path, System.Text.Encoding.UTF8.GetBytes(text)); }

        protected static string Put(string path, byte[] data)
        {
            // Creates missing parent folders, so nested ids such as "texts/a.txt" can be written
            // directly.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            return path;
        }

        protected static T Wait<T>(IPromise<T> promise)
        {
            // Steps the engine so main-thread work continues, for at most 5000 rounds of a step
            // and a 2 ms sleep; a rejected promise rethrows its error.
            for (int i = 0; i < 5000 && !promise.IsDone; i++) { Host.Step(); Thread.Sleep(2); }
            Assert.True(promise.IsDone, "promise still pending");
            if (promise.HasError) throw promise.Error;
            return promise.Data;
        }

        protected static Exception WaitError<T>(IPromise<T> promise)
        {
            // Fails the test unless the promise ends rejected; the returned error may itself be
            // null.
            for (int i = 0; i < 5000 && !promise.IsDone; i++) { Host.Step(); Thread.Sleep(2); }
            Assert.True(promise.HasError, "promise did not reject");
            return promise.Error;
        }
    }
}
