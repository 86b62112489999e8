/*
 * Footer bar contract for page icons and a video bar. It handles icon count, selection and
 * scrolling, first and last page, the play icon, the progress slider and bookmarks. User clicks
 * and slider moves are raised as events.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Experience.UI;

namespace Lorsavo.LorveVio.MLC.UI
{
    public interface IFooterBarController
    {
        event EventHandler<IconEventArgs> IconClickedEvent;
        event EventHandler FirstPageClickedEvent;
        event EventHandler LastPageClickedEvent;
        event EventHandler PlayVideoClickedEvent;
        event EventHandler FullscreenClickedEvent;
        event EventHandler<SliderEventArgs> VideoSliderChangedEvent;
        event EventHandler<VideoBookmarkEventArgs> VideoBookmarkEvent;

        void Show();
        void Hide();

        /// <summary>
        /// There are two setups: one by icon count for paging and one by FooterMode.
        /// </summary>
        void Initialize(int indexCount);
        void Initialize(FooterController.FooterMode mode);
        void SetIcon(int index);

        void ScrollToIcon(int index);

        void SetVideoPlayIcon(bool isPlaying);

        void SetVideoSlider(float progress);

        /// <summary>
        /// The video duration is passed together with the bookmark times.
        /// </summary>
        void SetVideoBookmarks(float videoDuration, List<float> bookmarkTimes);

        void ShowVideoBar();
        void HideVideoBar();
    }
}
