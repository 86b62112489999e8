using System;
using Lorsavo.LorveVio.Core.Async;

namespace Lorsavo.LorveVio.MLC.UI
{
    /// <summary>
    /// This interface defines the API for the header bar controller.
    /// </summary>
    public interface IHeaderBarController
    {
        event EventHandler<HeaderItemArgs> PathItemClickedEvent;

        void Show();

        void Hide();

        /// <summary>
        /// Clears the path items.
        /// </summary>
        void ClearPathItems();

        /// <summary>
        /// Pushes a new path entry.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <returns>The new path item.</returns>
        HeaderItem PushPath(string label);

        /// <summary>
        /// Removes the last path entry.
        /// </summary>
        void PopPath();

        /// <summary>
        /// Enables the back button.
        /// </summary>
        void EnableBackButton();

        /// <summary>
        /// Disables the back button.
        /// </summary>
        void DisableBackButton();

        /// <summary>
        /// Shows the home button.
        /// </summary>
        void ShowHomeButton();

        /// <summary>
        /// Hides the home button.
        /// </summary>
        void HideHomeButton();

        /// <summary>
        /// Shows the lorvevio menu button (Hamburger Menu).
        /// </summary>
        void ShowLorveVioMenuButton();

        /// <summary>
        /// Hides the lorvevio menu button (Hamburger Menu).
        /// </summary>
        void HideLorveVioMenuButton();

        /// <summary>
        /// Shows the view menu button (Contact Menu).
        /// </summary>
        void ShowViewMenuButton();

        /// <summary>
        /// Hides the view menu button (Contact Menu).
        /// </summary>
        void HideViewMenuButton();

        /// <summary>
        /// Shows the tracker button.
        /// </summary>
        void ShowTrackerButton();

        /// <summary>
        /// Hides the tracker button.
        /// </summary>
        void HideTrackerButton();

        /// <summary>
        /// Shows the share button.
        /// </summary>
        void ShowShareButton();

        /// <summary>
        /// Hides the share button.
        /// </summary>
        void HideShareButton();
    }
}
