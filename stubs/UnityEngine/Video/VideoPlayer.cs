// Part of the stand-in for the Unity engine. Plays a file without decoding it: Prepare reads the
// frame size and frame count of the first video track from the file's MP4 boxes (tkhd, stsz) and
// completes on the next frame; a playing player advances one video frame per engine frame. (A
// MonoBehaviour here, so the frame loop steps it.)
using System;
using System.IO;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;

        bool preparing, playRequested;

        public VideoRenderMode renderMode { get; set; }
        public bool playOnAwake { get; set; } = true;
        public string url { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isLooping { get; set; }
        public ulong frameCount { get; private set; }
        public long frame { get; set; }
        public Texture texture { get; private set; }

        public void Prepare() { if (!isPrepared) preparing = true; }

        public void Play()
        {
            Prepare();
            playRequested = true;
        }

        public void Pause()
        {
            playRequested = false;
            isPlaying = false;
        }

        // Stop frees the prepared video, as Unity does.
        public void Stop()
        {
            Pause();
            preparing = isPrepared = false;
            texture = null;
            frame = 0;
        }

        void Update()
        {
            if (preparing)
            {
                preparing = false;
                int width, height;
                ulong frames;
                if (!ReadVideoTrack(url, out width, out height, out frames))
                {
                    Debug.LogError("VideoPlayer cannot play url: " + url);
                    playRequested = false;
                    return;
                }
                frameCount = frames;
                // The texture carries only the frame size and no pixels, whereas the texture of
                // Unity's VideoPlayer holds the decoded frames.
                texture = new Texture { width = width, height = height };
                isPrepared = true;
                if (prepareCompleted != null) prepareCompleted(this);
            }
            if (!isPrepared || !playRequested) return;
            if (!isPlaying)
            {
                isPlaying = true;
                if (started != null) started(this);
                return;
            }
            if (++frame >= (long)frameCount - 1)
            {
                if (loopPointReached != null) loopPointReached(this);
                if (isLooping) frame = 0;
                else Pause();
            }
        }

        static bool ReadVideoTrack(string url, out int width, out int height, out ulong frames)
        {
            width = height = 0;
            frames = 0;
            string path = url != null && url.StartsWith("file://") ? new Uri(url).LocalPath : url;
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return false;
            byte[] data = File.ReadAllBytes(path);
            int trackWidth = 0, trackHeight = 0;
            Walk(data, 0, data.Length, ref trackWidth, ref trackHeight, ref width, ref height, ref frames);
            return width > 0;
        }

        static void Walk(byte[] d, int start, int end, ref int tw, ref int th, ref int width, ref int height, ref ulong frames)
        {
            for (int pos = start; pos + 8 <= end && width == 0;)
            {
                int size = (int)ReadUInt(d, pos);
                string type = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
                if (size < 8 || pos + size > end) return;
                if (type == "trak") tw = th = 0;
                if (type == "moov" || type == "trak" || type == "mdia" || type == "minf" || type == "stbl")
                    Walk(d, pos + 8, pos + size, ref tw, ref th, ref width, ref height, ref frames);
                else if (type == "tkhd")
                {
                    // tkhd ends with width and height as 16.16 fixed-point values, and the shift
                    // keeps whole pixels, so 0x07800000 gives 1920.
                    tw = (int)(ReadUInt(d, pos + size - 8) >> 16);
                    th = (int)(ReadUInt(d, pos + size - 4) >> 16);
                }
                else if (type == "stsz" && tw > 0)
                {
                    width = tw;
                    height = th;
                    frames = ReadUInt(d, pos + 16);
                }
                pos += size;
            }
        }

        static uint ReadUInt(byte[] d, int pos)
        {
            return (uint)(d[pos] << 24 | d[pos + 1] << 16 | d[pos + 2] << 8 | d[pos + 3]);
        }
    }
}
