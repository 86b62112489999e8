/*
 * Walks up from the test assembly's folder to the folder holding the pattern-recognition server
 * script. It starts the script with python3 on port 0 and takes the URL from its first output
 * line, after the "listening on " prefix. Dispose kills the process, waits up to 5 seconds and
 * releases it.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Lorsavo.LorveVio.Tests.PatRec
{
    /// <summary>
    /// Runs the pattern-recognition server stand-in (stubs/PatRecServer) on a free port of
    /// 127.0.0.1 for one test.
    /// </summary>
    sealed class PatRecServerProcess : IDisposable
    {
        readonly Process process;

        public readonly string Url;
        public readonly string Folder;

        public PatRecServerProcess()
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(PatRecServerProcess).Assembly.Location));
            while (!File.Exists(Path.Combine(dir.FullName, "stubs/PatRecServer/patrec_server.py"))) dir = dir.Parent;
            Folder = Path.Combine(dir.FullName, "stubs/PatRecServer");
            var info = new ProcessStartInfo("python3", "\"" + Path.Combine(Folder, "patrec_server.py") + "\" --port 0")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            process = Process.Start(info);
            // ReadLine blocks until the server prints its line, so the constructor returns only
            // once the URL is known.
            Url = process.StandardOutput.ReadLine().Substring("listening on ".Length);
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit(5000);
            process.Dispose();
        }
    }
}
