/*
 * Hands out video players, for a given video through a promise or directly, and takes them back.
 */
using Lorsavo.LorveVio.Core.Async;

namespace Lorsavo.LorveVio.Core.UI.VideoPlayer
{
	public interface IVideoPlayerFactory
	{
		IPromise<IVideoPlayer> GetVideoPlayer(Video video);
		IVideoPlayer GetVideoPlayer();
		void ReleaseVideoPlayer(IVideoPlayer videoPlayer);
	}
}
