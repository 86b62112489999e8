namespace Lorsavo.LorveVio.Core.UI.VideoPlayer
{
	/// <summary>
	/// The side of a video player its factory uses: load and release a video, and take the loaded
	/// video in once the player is ready for play.
	/// </summary>
	public interface IVideoPlayerInternal : IVideoPlayer
	{
		void LoadVideo(Video video);
		void ReleaseVideo();
		void InitializeCurrentVideo();
	}
}
