/*
 * The state of the footer bar: shown or not, its mode, its page icons with the current one, and
 * the video bar with play icon, slider and bookmarks.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Experience.UI;

namespace Lorsavo.LorveVio.MLC.UI
{
    public class FooterController : IFooterBarController
    {
        /// <summary>
        /// Empty is the only mode defined.
        /// </summary>
        public enum FooterMode
        {
            Empty
        }

        public event EventHandler<IconEventArgs> IconClickedEvent;
        public event EventHandler FirstPageClickedEvent;
        public event EventHandler LastPageClickedEvent;
        public event EventHandler PlayVideoClickedEvent;
        public event EventHandler FullscreenClickedEvent;
        public event EventHandler<SliderEventArgs> VideoSliderChangedEvent;
        public event EventHandler<VideoBookmarkEventArgs> VideoBookmarkEvent;

        public bool IsVisible { get; private set; }
        public FooterMode Mode { get; private set; }
        public int IconCount { get; private set; }
        public int CurrentIcon { get; private set; }
        public bool VideoBarVisible { get; private set; }
        public bool VideoPlaying { get; private set; }
        public float VideoProgress { get; private set; }
        public float VideoDuration { get; private set; }
        /// <summary>
        /// Null until SetVideoBookmarks runs; it holds the caller's own list, so later changes to
        /// that list show here too.
        /// </summary>
        public List<float> VideoBookmarks { get; private set; }

        public void Show() { IsVisible = true; }
        public void Hide() { IsVisible = false; }

        /// <summary>
        /// Setting a mode also clears the icons, because Initialize(0) sets both IconCount and
        /// CurrentIcon to 0.
        /// </summary>
        public void Initialize(FooterMode mode)
        {
            Mode = mode;
            Initialize(0);
        }

        /// <summary>
        /// Always makes the first icon current; for example Initialize(5) gives five icons with
        /// icon 0 current.
        /// </summary>
        public void Initialize(int indexCount)
        {
            IconCount = indexCount;
            CurrentIcon = 0;
        }

        /// <summary>
        /// Neither SetIcon nor ScrollToIcon checks the index against IconCount; each stores the
        /// index as the current icon.
        /// </summary>
        public void SetIcon(int index) { CurrentIcon = index; }
        public void ScrollToIcon(int index) { CurrentIcon = index; }
        public void SetVideoPlayIcon(bool isPlaying) { VideoPlaying = isPlaying; }
        /// <summary>
        /// Stores the progress as given, without clamping it to any range.
        /// </summary>
        public void SetVideoSlider(float progress) { VideoProgress = progress; }

        public void SetVideoBookmarks(float videoDuration, List<float> bookmarkTimes)
        {
            VideoDuration = videoDuration;
            VideoBookmarks = bookmarkTimes;
        }

        /// <summary>
        /// The video bar flag is separate from IsVisible, so hiding the footer leaves it unchanged.
        /// </summary>
        public void ShowVideoBar() { VideoBarVisible = true; }
        public void HideVideoBar() { VideoBarVisible = false; }
    }
}
