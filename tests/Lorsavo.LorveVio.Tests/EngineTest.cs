using System;
using System.IO;
using UnityEngine;

namespace Lorsavo.LorveVio.Tests
{
    /// <summary>
    /// Base of tests that use the engine stand-in: a fresh engine and fresh application folders for
    /// each test.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string Root;

        protected EngineTest()
        {
            Root = Path.Combine(Path.GetTempPath(), "lorveviotest-" + Guid.NewGuid().ToString("N"));
            Host.SetPaths(Root);
            Host.Reset();
        }

        public virtual void Dispose()
        {
            Host.Reset();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
