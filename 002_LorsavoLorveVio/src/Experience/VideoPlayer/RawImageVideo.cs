/*
 * Shows a localized video on the attached `NativeRawImage`. `HandleLanguageChanged` releases any
 * current player and starts a load. The repository yields the video, the factory yields a player,
 * and `OnVideoPlayerReady` adopts the player only while this component exists and is enabled.
 * Adopting it sizes the image, binds the video texture and plays if `playOnEnable` is set.
 * Disabling returns the player to the factory, and the public actions do nothing while no player
 * is held.
 */
using UnityEngine;

using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UnityUtils;

using Lorsavo.LorveVio.Experience.Localization;
using Lorsavo.LorveVio.Core.UI.VideoPlayer;

namespace Lorsavo.LorveVio.Experience.VideoPlayer
{
    /// <summary>
    /// Requires RawImage Component
    /// </summary>

    [RequireComponent(typeof(NativeRawImage))]
    public class RawImageVideo : LocalizationBase
    {
        private NativeRawImage videoImage;
        [SerializeField]
        private string videoResource;
        /// <summary>
        /// Pending or finished video load. While it is unresolved it blocks a second load.
        /// </summary>
        private IPromise<Video> video;
        /// <summary>
        /// Held between adoption and `ReleaseVideoPlayer`, which hands it back to the factory and
        /// clears it.
        /// </summary>
        private IVideoPlayer videoPlayer;

        [Inject]
        protected IRepository repository;
        [Inject]
        protected IVideoPlayerFactory videoFactory;
        public IVideoPlayer VideoPlayer { get { return videoPlayer; } }

        [SerializeField]
        private bool playOnEnable = true;
        [SerializeField]
        private bool loopVideo = true;
        
        protected void Awake()
        {
            base.Awake();
            videoImage = GetComponent<NativeRawImage>();
        }

        protected void OnEnable()
        {
            base.OnEnable();
        }

        protected void OnDisable()
        {
            base.OnDisable();
            ReleaseVideoPlayer();
        }

        private void OnVideoPlayerReady(IVideoPlayer videoPlayer)
        {
            // Unity's bool check is false once the object is destroyed, which can happen before
            // this asynchronous callback arrives.
            if (!this)
            {
                Log.Info("UnityObject is not valid. Possible that its game-object was destroyed.");
                return;
            }
            if (isActiveAndEnabled)
            {
                this.videoPlayer = videoPlayer;
                // Sizes the image to the player's dimension before the texture is bound.
                videoImage.SetTextureSize(videoPlayer.Dimension, false);
                SetVideoTexture();
                if (playOnEnable)
                    videoPlayer.Play(loopVideo);
            }
            else
                ReleaseVideoPlayer();
        }

        private void SetVideoTexture()
        {
            if (videoPlayer != null)
            {
                // The texture arrives asynchronously. Offset (0,0.5) and scale (1,0.5) produce the
                // UV rect (0,0.5,1,0.5).
                videoPlayer.VideoTexture.OnResolved(videoTexture =>
                {
                    Vector2 offset = videoPlayer.VideoOffset;
                    Vector2 scale = videoPlayer.VideoScale;
                    videoImage.uvRect = new Rect(offset.x, offset.y, scale.x, scale.y);
                    videoImage.texture = videoTexture;
                });
            }
        }

        private void LoadVideoPlayer()
        {
            Log.Info("LoadVideoPlayer");
            // Only a still-pending load blocks. A finished or absent promise lets a new load
            // start.
            if ((video != null) && (!video.IsDone))
            {
                Log.Warn("LoadVideoPlayer: Video player is already loading!");
                return;
            }
            video = repository.LoadVideo(videoResource, false, true);
            video.OnResolved(v =>
            {
                // Two chained asynchronous steps: the video resolves first, then the factory's
                // player.
                videoFactory.GetVideoPlayer(v).OnResolved(OnVideoPlayerReady);
            });
        }

        private void ReleaseVideoPlayer()
        {
            if (videoPlayer!=null)
            {
                Log.Info("ReleaseVideoPlayer");
                videoFactory.ReleaseVideoPlayer(videoPlayer);
                videoPlayer = null;
            }
        }

        protected override void HandleLanguageChanged(string languageCode)
        {
            // The current player is released before the new load, so a player is not held across a
            // language switch.
            ReleaseVideoPlayer();
            LoadVideoPlayer();
        }

        //Actions

        public void PauseVideo()
        {
            if (videoPlayer != null)
                videoPlayer.Pause();
        }

        public void StopVideo()
        {
            if (videoPlayer != null)
                videoPlayer.Stop();
        }

        public void PlayVideoFromStart()
        {
            if (videoPlayer != null)
            {
                // Rewinds to the start, then plays with the configured looping.
                videoPlayer.SeekTo(0);
                videoPlayer.Play(loopVideo);
            }
        }

        public void PlayVideo()
        {
            if (videoPlayer != null)
                videoPlayer.Play(loopVideo);
        }

        public void TogglePlayState()
        {
            if (videoPlayer != null)
            {
                // Pauses when playing and plays otherwise, always with the configured looping.
                if (videoPlayer.IsPlaying)
                    videoPlayer.Pause();
                else
                    videoPlayer.Play(loopVideo);
            }
        }
    }
}
