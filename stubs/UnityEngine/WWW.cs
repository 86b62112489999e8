// Part of the stand-in for the Unity engine. file:// URLs are read at construction; other URLs are
// fetched over HTTP on a worker thread. Awaited by a coroutine until isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        byte[] data;
        string errorText;
        Texture2D loadedTexture;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring(7));
                try { data = File.ReadAllBytes(path); }
                catch (Exception) { errorText = "Couldn't open file " + path; }
                done = true;
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Fetch(postData, headers));
        }

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                if (headers != null)
                    foreach (var header in headers)
                        if (header.Key == "Content-Type") request.ContentType = header.Value;
                        else if (header.Key == "Accept") request.Accept = header.Value;
                        else request.Headers[header.Key] = header.Value;
                if (postData != null)
                {
                    request.Method = "POST";
                    using (Stream body = request.GetRequestStream()) body.Write(postData, 0, postData.Length);
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                    data = ReadAll(response);
            }
            catch (WebException e)
            {
                var response = e.Response as HttpWebResponse;
                if (response != null)
                {
                    data = ReadAll(response);
                    errorText = (int)response.StatusCode + " " + response.StatusDescription;
                    response.Close();
                }
                else errorText = e.Message;
            }
            catch (Exception e) { errorText = e.Message; }
            done = true;
        }

        static byte[] ReadAll(WebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public override bool keepWaiting { get { return !done; } }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        /// <summary>
        /// Progress jumps from 0 to 1 when the request finishes, unlike Unity, which reports
        /// partial download progress.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? errorText : null; } }
        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, bom, b.Length - bom);
            }
        }

        public Texture2D texture
        {
            get
            {
                // The texture is made once and cached here, while Unity allocates a new Texture2D
                // on each read of this property.
                if (loadedTexture == null)
                {
                    loadedTexture = new Texture2D(2, 2);
                    loadedTexture.LoadImage(bytes);
                }
                return loadedTexture;
            }
        }

        public AssetBundle assetBundle { get { return AssetBundle.LoadFromMemory(bytes); } }

        /// <summary>
        /// Dispose does nothing in this stub, so a pending HTTP fetch keeps running, whereas
        /// Unity's Dispose aborts the request.
        /// </summary>
        public void Dispose() { }
    }
}
