/*
 * Lends out pooled VideoPlayer56 instances and takes them back. GetVideoPlayer(video) takes a
 * player from the pool, starts loading the video and returns a promise that a VideoPlayerLoader
 * resolves once the player is prepared and initialized. ReleaseVideoPlayer releases the video
 * before putting the player back into the pool.
 */
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils;

namespace Lorsavo.LorveVio.Core.UI.VideoPlayer
{
	public class VideoPlayerFactory : IVideoPlayerFactory
	{
		private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

		private IUnityProvider unityProvider;
		private ObjectPool<IVideoPlayerInternal> videoPlayers;

		public VideoPlayerFactory (IUnityProvider unityProvider)
		{
			this.unityProvider = unityProvider;
			// The pool calls this delegate whenever it needs to build a new player.
			videoPlayers = new ObjectPool<IVideoPlayerInternal> (delegate {
				return new VideoPlayer56 (unityProvider);
			});
		}

		public IPromise<IVideoPlayer> GetVideoPlayer(Video video) {
			Log.Info ("GetVideoPlayer");
			IVideoPlayerInternal videoPlayer = videoPlayers.GetObject ();
			videoPlayer.LoadVideo (video);

			VideoPlayerLoader loader = new VideoPlayerLoader (videoPlayer, unityProvider);
			return Promise<IVideoPlayer>.Create (loader.Loader);
		}

		/// <summary>
		/// Returns a pooled player without loading a video or waiting for readiness.
		/// </summary>
		public IVideoPlayer GetVideoPlayer() {
			return videoPlayers.GetObject ();
		}

		public void ReleaseVideoPlayer(IVideoPlayer videoPlayer)
		{
			Log.Info ("ReleaseVideoPlayer");
			// The player must implement IVideoPlayerInternal, as those from this factory do;
			// otherwise the cast gives null and the release fails.
			IVideoPlayerInternal playerInternal = videoPlayer as IVideoPlayerInternal;
			playerInternal.ReleaseVideo ();
			videoPlayers.Insert (playerInternal);
		}
	}

	internal class VideoPlayerLoader
	{
		private IVideoPlayerInternal videoPlayer;
		private IUnityProvider unityProvider;

		public VideoPlayerLoader(IVideoPlayerInternal videoPlayer, IUnityProvider unityProvider)
		{
			this.videoPlayer = videoPlayer;
			this.unityProvider = unityProvider;
		}

		public void Loader(
			ResolveDelegate<IVideoPlayer> resolve,
			RejectDelegate reject)
		{
			unityProvider.StartCoroutine(LoaderAsync(resolve, reject));
		}

		private System.Collections.IEnumerator LoaderAsync(
			ResolveDelegate<IVideoPlayer> resolve,
			RejectDelegate reject)
		{
			// Polls once per frame until preparation finishes; reject is never called, so a video
			// that never prepares leaves the promise pending.
			while(!videoPlayer.IsReadyForPlay)
			{
				yield return null;
			}

			// Initializing before resolve means the caller's player already has its VideoTexture
			// promise and frame size.
			videoPlayer.InitializeCurrentVideo();
			resolve(videoPlayer);
		}
	}
}
