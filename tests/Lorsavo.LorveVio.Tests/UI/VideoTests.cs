/*
 * Tests that a raw-image video component plays the language-specific copy of its video and shows
 * it over the whole texture, and that it pauses, resumes, stops and releases its player. It also
 * tests that a raw-image image component shows a repository picture over its whole texture. A
 * helper builds minimal MP4 bytes holding only the nested boxes that carry a track's width, height
 * and sample count; the page layout tests reuse it.
 */
using System;
using System.Globalization;
using System.IO;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.VideoPlayer;
using Lorsavo.LorveVio.Tests.Start;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.UI
{
    public class VideoTests : StartTest
    {
        // The boxes of an MP4 file that give its video track's size and frame count.
        internal static byte[] Mp4(int width, int height, int frames)
        {
            // The tkhd content is 84 zero bytes, so the boxed array is 92 bytes long. Width and
            // height go into its last eight bytes as 16.16 fixed-point values (shifted left by
            // 16).
            var tkhd = Box("tkhd", new byte[84]);
            Array.Copy(UInt((uint)width << 16), 0, tkhd, 84, 4);
            Array.Copy(UInt((uint)height << 16), 0, tkhd, 88, 4);
            // The stsz content is eight zero bytes followed by the count, which stands as the
            // frame count.
            var stsz = Box("stsz", Concat(new byte[8], UInt((uint)frames)));
            return Box("moov", Box("trak", Concat(tkhd, Box("mdia", Box("minf", Box("stbl", stsz))))));
        }

        static byte[] Box(string type, byte[] content)
        {
            // Each box is a 4-byte big-endian length that includes the 8-byte header, then the
            // 4-character ASCII type, then the content. For example, a 4-byte content gives a
            // length of 12.
            return Concat(UInt((uint)content.Length + 8), System.Text.Encoding.ASCII.GetBytes(type), content);
        }

        static byte[] UInt(uint value)
        {
            // The value is written big-endian: the most significant byte comes first.
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        static byte[] Concat(params byte[][] parts)
        {
            var stream = new MemoryStream();
            foreach (byte[] part in parts) stream.Write(part, 0, part.Length);
            return stream.ToArray();
        }

        [Fact]
        public void TheVideoPlaysItsLocalizedVideoOnItsImageAndPausesAndStops()
        {
            Start("apps/one-scene.xml");
            string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            Directory.CreateDirectory(Repo(language + "/videos"));
            Directory.CreateDirectory(Repo("videos"));
            // The language folder holds a 640 x 360 video and the root holds a 320 x 180 one, so
            // the asserted 640 shows that the localized copy is chosen.
            File.WriteAllBytes(Repo(language + "/videos/intro.mp4"), Mp4(640, 360, 100));
            File.WriteAllBytes(Repo("videos/intro.mp4"), Mp4(320, 180, 100));
            var go = new GameObject("Video");
            go.SetActive(false);
            var video = go.AddComponent<RawImageVideo>();
            Host.SetSerializedFields(video, "videoResource", "videos/intro.video");
            // A quarter uvRect is set before activation so that the test can show it being reset
            // to the full texture.
            go.GetComponent<NativeRawImage>().uvRect = new Rect(0.5f, 0.5f, 0.5f, 0.5f);

            go.SetActive(true);
            Host.Step(10);
            var player = video.VideoPlayer;
            var image = go.GetComponent<NativeRawImage>();
            Assert.True(player.IsPlaying);
            Assert.Equal(640, player.Dimension.Width);
            Assert.Equal(360, image.texture.height);
            Assert.Equal(new Rect(0f, 0f, 1f, 1f), image.uvRect);

            video.PauseVideo();
            float paused = player.Position;
            Host.Step(3);
            Assert.False(player.IsPlaying);
            // While paused, the position stays the same across three frames.
            Assert.Equal(paused, player.Position);

            video.PlayVideo();
            Host.Step(3);
            Assert.True(player.Position > paused);

            video.StopVideo();
            Assert.False(player.IsPlaying);
            // Stopping both halts playback and rewinds the position to zero.
            Assert.Equal(0f, player.Position);

            go.SetActive(false);
            // Disabling the object releases its player.
            Assert.Null(video.VideoPlayer);
        }

        [Fact]
        public void TheImageShowsItsRepositorySpriteOverItsWholeTexture()
        {
            Start("apps/one-scene.xml");
            Directory.CreateDirectory(Repo("images"));
            File.WriteAllBytes(Repo("images/logo.png"), new Texture2D(64, 32).EncodeToPNG());
            var go = new GameObject("Image");
            go.SetActive(false);
            var image = go.AddComponent<RawImageImage>();
            Host.SetSerializedFields(image, "imageResource", "images/logo.png");
            // As in the video test, the uvRect starts at a quarter so that the reset to the whole
            // texture can be seen.
            go.GetComponent<NativeRawImage>().uvRect = new Rect(0.5f, 0.5f, 0.5f, 0.5f);

            go.SetActive(true);
            Host.Step(3);

            var raw = go.GetComponent<NativeRawImage>();
            Assert.Equal(64, raw.texture.width);
            Assert.Equal(new Rect(0f, 0f, 1f, 1f), raw.uvRect);
        }
    }
}
