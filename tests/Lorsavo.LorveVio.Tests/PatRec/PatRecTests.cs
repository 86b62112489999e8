/*
 * Pattern-recognition tests, each against its own server process. The process starts from a field
 * initializer and is killed in Dispose before the base cleanup. WaitFor steps frames with 5 ms
 * sleeps, up to 2000 rounds or about 10 seconds, then asserts the condition. The first test drives
 * the ApiTest component and reads its results from Unity's log. The second checks how PatRecApi
 * promises fail: with no provider registered, with an error response from the server, and with a
 * port nothing listens on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.PatRec;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.PatRec
{
    public class PatRecTests : EngineTest
    {
        readonly PatRecServerProcess server = new PatRecServerProcess();

        public override void Dispose()
        {
            server.Dispose();
            base.Dispose();
        }

        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 2000 && !done(); i++)
            {
                Host.Step();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        [Fact]
        public void ApiTestLogsServerInfoFirstCountryAndFirstRecognitionResult()
        {
            var log = new List<string>();
            // Each record starts with the log type name, so "Warning result:" marks results and
            // "Error" marks failures.
            Application.LogCallback record = (message, stack, type) => log.Add(type + " " + message);
            Application.logMessageReceived += record;
            try
            {
                var go = new GameObject("api");
                // The object stays inactive so the serialized fields are set before activation
                // runs the component's startup code.
                go.SetActive(false);
                var apiTest = go.AddComponent<ApiTest>();
                var image = new Texture2D(2, 2);
                image.LoadImage(File.ReadAllBytes(Path.Combine(server.Folder, "sample.png")));
                Host.SetSerializedFields(apiTest, "serverAddr", server.Url, "image", image);
                go.SetActive(true);

                // Waits until results and errors together number three, one for each expected
                // result.
                WaitFor(() => log.Count(l => l.StartsWith("Warning result:") || l.StartsWith("Error")) == 3);
            }
            finally
            {
                Application.logMessageReceived -= record;
            }

            Assert.Contains("Warning result:1.2.0/http://127.0.0.1/upgrade", log);
            Assert.Contains("Warning result:US", log);
            Assert.Contains("Warning result:http://127.0.0.1/sample/preview.png", log);
        }

        [Fact]
        public void CallsRejectWithoutUnityProviderOnServerErrorBodiesAndOnRequestErrors()
        {
            // An empty container has no IUnityProvider, so the call fails at once with the message
            // checked below.
            IoCContainer.Initialize(c => { });
            var noProvider = PatRecApi.GetCountriesLanguages(server.Url);
            Assert.True(noProvider.HasError);
            Assert.Equal("could not resolve projectsetup", noProvider.Error.Message);

            var host = new GameObject("unity").AddComponent<MonoBehaviour>();
            IoCContainer.Initialize(c => c.Register<IUnityProvider>(UnityProvider.Create(host)));
            IPromise<RecognitionPaket> notPng = PatRecApi.DoRecognition(server.Url, Encoding.ASCII.GetBytes("not an image"), new RecognitionOptions());
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The port is released right after binding, so nothing listens there and the request
            // fails at connection level, not as a PatRecApiException.
            listener.Stop();
            IPromise<InfoPaket> unreachable = PatRecApi.GetServerInfo("http://127.0.0.1:" + closedPort);
            WaitFor(() => notPng.IsDone && unreachable.IsDone);

            var error = Assert.IsType<PatRecApiException>(notPng.Error);
            // Sending bytes that are not a PNG makes the server answer with code 415, surfaced
            // with its message as a PatRecApiException.
            Assert.Equal("415", error.ErrorCode);
            Assert.Equal("searchimage is not a PNG image", error.Message);
            Assert.True(unreachable.HasError);
            Assert.IsNotType<PatRecApiException>(unreachable.Error);
        }
    }
}
