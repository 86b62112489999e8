/*
 * The state of the header bar: shown or not, the path entries, the back button and which of the
 * buttons are shown.
 */
using System;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.MLC.UI
{
    public class HeaderController : IHeaderBarController
    {
        /// <summary>
        /// Path entries in the order they were pushed; PopPath removes the last one.
        /// </summary>
        private readonly List<HeaderItem> pathItems = new List<HeaderItem>();

        public event EventHandler<HeaderItemArgs> PathItemClickedEvent;

        public bool IsVisible { get; private set; }
        public bool BackButtonEnabled { get; private set; }
        public bool HomeButtonVisible { get; private set; }
        public bool LorveVioMenuButtonVisible { get; private set; }
        public bool ViewMenuButtonVisible { get; private set; }
        public bool TrackerButtonVisible { get; private set; }
        public bool ShareButtonVisible { get; private set; }

        /// <summary>
        /// Returns a read-only wrapper over the live list, so callers see later pushes and pops but
        /// cannot change the list.
        /// </summary>
        public IList<HeaderItem> PathItems
        {
            get { return pathItems.AsReadOnly(); }
        }

        /// <summary>
        /// Show and Hide change only IsVisible; the path entries and button flags stay as they are.
        /// </summary>
        public void Show() { IsVisible = true; }
        public void Hide() { IsVisible = false; }

        public void ClearPathItems()
        {
            pathItems.Clear();
        }

        /// <summary>
        /// Appends a new entry and returns it; pushing the same label twice still gives two
        /// separate entries.
        /// </summary>
        public HeaderItem PushPath(string label)
        {
            var item = new HeaderItem(label);
            pathItems.Add(item);
            return item;
        }

        /// <summary>
        /// The count check means that on an empty path it does nothing, where RemoveAt would throw.
        /// </summary>
        public void PopPath()
        {
            if (pathItems.Count > 0)
            {
                pathItems.RemoveAt(pathItems.Count - 1);
            }
        }

        /// <summary>
        /// Each button flag is set on its own, and none of these calls changes IsVisible.
        /// </summary>
        public void EnableBackButton() { BackButtonEnabled = true; }
        public void DisableBackButton() { BackButtonEnabled = false; }
        public void ShowHomeButton() { HomeButtonVisible = true; }
        public void HideHomeButton() { HomeButtonVisible = false; }
        public void ShowLorveVioMenuButton() { LorveVioMenuButtonVisible = true; }
        public void HideLorveVioMenuButton() { LorveVioMenuButtonVisible = false; }
        public void ShowViewMenuButton() { ViewMenuButtonVisible = true; }
        public void HideViewMenuButton() { ViewMenuButtonVisible = false; }
        public void ShowTrackerButton() { TrackerButtonVisible = true; }
        public void HideTrackerButton() { TrackerButtonVisible = false; }
        public void ShowShareButton() { ShareButtonVisible = true; }
        public void HideShareButton() { ShareButtonVisible = false; }
    }
}
