using System;
using System.IO;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Repository
{
    public class RepositoryTests : IDisposable
    {
        readonly string root;
        readonly IUnityProvider unity;

        public RepositoryTests()
        {
            Host.Reset();
            root = Path.Combine(Path.GetTempPath(), "repo-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            Host.SetPaths(root);
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.streamingAssetsPath);
            unity = UnityProvider.Create(new GameObject("unity").AddComponent<MonoBehaviour>());
        }

        public void Dispose()
        {
            Host.Reset();
            Directory.Delete(root, true);
        }

        static T Wait<T>(IPromise<T> promise)
        {
            for (int i = 0; i < 100 && !promise.IsDone; i++) Host.Step();
            Assert.True(promise.IsDone);
            if (promise.HasError) throw promise.Error;
            return promise.Data;
        }

        [Fact]
        public void FileRepositoryLoadsText()
        {
            var repository = FileRepository.Create(unity, new LocalUrlBuilder());
            FileRepository.RegisterLocalWWWLoaders(repository);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "a.txt"), "hello");
            IRepository repo = repository;
            Assert.Equal("hello", Wait(repo.LoadText("a.txt")));
            Assert.False(repo.IsRemote);
        }
    }
}
