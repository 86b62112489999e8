/*
 * Wraps a Unity VideoPlayer component, made on a child object in API-only render mode, behind the
 * internal player interface. LoadVideo sets the URL of a Unity56Video and starts preparing, and
 * the prepareCompleted callback fills in the frame size and raises the ready event. Once
 * IsReadyForPlay is true, InitializeCurrentVideo creates the texture promise, which a coroutine
 * resolves after playback has run a few frames. Playback calls and Unity callbacks are passed on
 * as status, end-of-video and ready events. ReleaseVideo stops playback and cancels a pending
 * resolver coroutine so the same player can load another video.
 */
using System;
using System.Collections;

using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;

using UnityEngine;
using UnityEngine.Video;

using Color = UnityEngine.Color;
using Rect = UnityEngine.Rect;

namespace Lorsavo.LorveVio.Core.UI.VideoPlayer
{
	public class VideoPlayer56 : IVideoPlayerInternal
	{
		private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

		private Dimension2i dimension;
		private Unity56Video video;
		private IUnityProvider unityProvider;
		private UnityEngine.Video.VideoPlayer videoPlayer;
		private IPromise<Texture> videoPromise;
		private Coroutine resolverCoroutine;

		public VideoPlayer56(IUnityProvider unityProvider)
		{
			this.unityProvider = unityProvider;
			dimension = new Dimension2i (0, 0);

			GameObject videoPlayerGameObject = unityProvider.CreateChild("VideoPlayer");
			videoPlayer = videoPlayerGameObject.AddComponent<UnityEngine.Video.VideoPlayer>();
			// APIOnly draws to no camera or render target; frames are only read from
			// videoPlayer.texture, which VideoTextureInstant and the texture promise hand out.
			videoPlayer.renderMode = VideoRenderMode.APIOnly;
			videoPlayer.loopPointReached += this.VideoPlayerLoopPointReached;
			videoPlayer.started += this.VideoPlayerStarted;
			videoPlayer.prepareCompleted += this.VideoPlayerPrepareCompleted;
			// With playOnAwake off, Prepare only loads the video, and playback starts only through
			// Play.
			videoPlayer.playOnAwake = false;
		}

		// -----------------------------------------------------------------
		// Properties of IVideoPlayer
		// -----------------------------------------------------------------

		public bool IsReadyForPlay
		{
			get { return videoPlayer.isPrepared;  }
		}

		public Vector2 VideoOffset
		{
			get {
				return new Vector2 (0, 0);
			}
		}

		public Vector2 VideoScale
		{
			get {
				return new Vector2 (1, 1);
			}
		}

		public bool IsPlaying
		{
			get { return videoPlayer.isPlaying; }
		}

		public bool IsLooping {
			get { return videoPlayer.isLooping; } 
			set	{ videoPlayer.isLooping = value; }
		}

		public Dimension2i Dimension
		{
			get { return dimension; }
		}

		public float Duration
		{
			// Duration and Position are counted in frames (frameCount and frame), not seconds, and
			// SeekTo takes the same frame unit.
			get { return videoPlayer.frameCount;  }
		}

		public float Position
		{
			get { return videoPlayer.frame; }
		}

		public IPromise<Texture> VideoTexture
		{
			get { return videoPromise; }
		}

		public Texture VideoTextureInstant
		{
			get { return videoPlayer.texture; }
		}

		// -----------------------------------------------------------------
		// IVideoPlayerInternal members
		// -----------------------------------------------------------------

		public void LoadVideo (Video video)
		{
			if(this.video != null)
			{
				// Loading over an unreleased video first releases it, which stops playback and
				// cancels any pending texture-promise coroutine.
				Log.WarnFormat("Current video not released. Use 'ReleaseVideo' to release: '{0}'.", this.video.FilePath);
				ReleaseVideo ();
			}

			// The video must be a Unity56Video; with any other type the cast yields null and the
			// FilePath read on the next line fails.
			this.video = video as Unity56Video;
			videoPlayer.url = this.video.FilePath;
			// The size stays 0x0 from here until prepareCompleted reports the real texture size.
			dimension.Width = 0;
			dimension.Height = 0;
			videoPlayer.Prepare ();
		}

		private void VideoPlayerPrepareCompleted(UnityEngine.Video.VideoPlayer source)
		{
			dimension.Width = videoPlayer.texture.width;
			dimension.Height = videoPlayer.texture.height;

			OnVideoPlayerReady ();
		}

		public void ReleaseVideo ()
		{
			if (video != null) {
				Log.Info ("ReleaseVideo");

				Stop ();
				video = null;

				ReleaseResolverCoroutine ();
			}
		}

		public void InitializeCurrentVideo ()
		{
			if (!IsReadyForPlay)
			{
				Log.Error ("InitializeCurrentVideo is not possible: Wait until the 'IsReadyForPlay' flag is true.");
			}

			dimension.Width = videoPlayer.texture.width;
			dimension.Height = videoPlayer.texture.height;
			// Each call replaces the previous promise; creating it runs VideoPromiseResolver,
			// which starts the coroutine that resolves it.
			videoPromise = Promise<Texture>.Create(VideoPromiseResolver);
		}

		// -----------------------------------------------------------------
		// IVideoPlayer members
		// -----------------------------------------------------------------

		public void Play(bool isLooping) {
			videoPlayer.isLooping = isLooping;
			videoPlayer.Play ();
		}

		public void Play() {
			videoPlayer.Play ();
		}

		public void Pause() {
			videoPlayer.Pause ();
			OnStatusChanged ();
		}

		public void PlayOrPause()
		{
			if (videoPlayer.isPlaying)
			{
				Pause ();
			}
			else
			{
				Play ();
			}
		}

		public void SetVolume(float value)
		{
			Log.Warn("Set Audio Volume - not implemented yet");
		}

		public void Stop()
		{
			videoPlayer.Stop ();
			OnStatusChanged ();
		}

		public void SeekTo (float position)
		{
			if (videoPlayer.isPrepared) {
				// The float position is truncated to a whole frame, so 12.9 seeks to frame 12;
				// before preparation the seek is skipped, but a status change is still raised.
				videoPlayer.frame = (long) position;
			}
			OnStatusChanged ();
		}

		private void VideoPlayerStarted(UnityEngine.Video.VideoPlayer source) { OnStatusChanged (); }

		private void VideoPlayerLoopPointReached(UnityEngine.Video.VideoPlayer source)
		{
			OnVideoPlayedToEnd ();
		}

		public event EventHandler StatusChangedEvent;
		public event EventHandler VideoPlayedToEndEvent;
		public event EventHandler VideoPlayerReadyEvent;

		private void OnStatusChanged() {
			var handler = StatusChangedEvent;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void OnVideoPlayedToEnd() {
			Debug.Log ("OnVideoPlayedToEnd");
			var handler = VideoPlayedToEndEvent;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void OnVideoPlayerReady() {
			var handler = VideoPlayerReadyEvent;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private void VideoPromiseResolver(
			ResolveDelegate<Texture> resolve,
			RejectDelegate reject)
		{
			resolverCoroutine = unityProvider.StartCoroutine (VideoPromiseResolverAsync (resolve));
		}

		private IEnumerator VideoPromiseResolverAsync(ResolveDelegate<Texture> resolve)
		{
			// Waits until something has called Play, then lets five more frames pass before
			// handing out the texture.
			while (!IsPlaying) {
				yield return null;
			}

			int frameCounter = 0;
			while (frameCounter < 5) {
				frameCounter++;
				yield return null;
			}

			// Cleared before resolving, so a later ReleaseResolverCoroutine does not try to stop a
			// finished coroutine.
			resolverCoroutine = null;
			resolve (videoPlayer.texture);
		}

		private void ReleaseResolverCoroutine()
		{
			// With no pending resolver there is nothing to stop.
			if (resolverCoroutine == null) {
				return;
			}

			unityProvider.StopCoroutine (resolverCoroutine);
			resolverCoroutine = null;
		}
	}
}
