/*
 * Covers a slideshow page's video and its completion status. Callers can ask whether a video
 * exists and get its player, texture, a RawImage under a given parent and its bookmark times. They
 * can also seek and forward slider changes, then refresh or read whether the page is complete.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.UI.VideoPlayer;
using Lorsavo.LorveVio.Experience.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.MLC
{
    public interface ISlideshowPageController
    {
        bool HasVideoItem();
        IVideoPlayer GetVideoPlayer();
        Texture GetVideoTexture();
        RawImage GetVideoRawImage(Transform parent);
        void HandleVideoSliderChanged(SliderEventArgs sliderArgs);
        void SetVideoPosition(float seekPosition);
        List<float> GetVideoBookmarks();
        void UpdatePageCompleteStatus();
        bool GetCompleteStatus();

        /// <summary>
        /// A plain EventHandler that lets subscribers learn when the page's video player is
        /// available.
        /// </summary>
        event EventHandler OnVideoPlayerAvailableEvent;
    }
}
