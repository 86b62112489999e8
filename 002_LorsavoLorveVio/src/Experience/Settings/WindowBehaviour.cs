/*
 * Shows and hides a UI window by activating its GameObject, and minimizes it separately by hiding
 * a content panel together with the window's own background Image. Opening and closing raise their
 * events only when the state actually changes. Closing moves the window back to the anchored
 * position it had at Awake.
 */
using System;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.Settings
{
    public class WindowBehaviour : MonoBehaviourWithLogger
    {
        [SerializeField] private GameObject panel;

        private Image backgroundImage;
        private Vector2 initialAnchorPosition;

        public event EventHandler<EventArgs> WindowOpenedEvent;

        public event EventHandler<EventArgs> WindowClosedEvent;

        protected virtual void OnValidate()
        {
            if (panel == null)
            {
                Log.Error("Can not find a reference to the 'panel'");
            }
        }

        protected virtual void Awake()
        {
            // May be null; EnablePanel checks before using it.
            backgroundImage = GetComponent<Image>();

            // Captured once so CloseWindow can undo any dragging done while the window was open.
            initialAnchorPosition = GetComponent<RectTransform>().anchoredPosition;
        }

        public virtual void OpenWindow()
        {
            // The guard stops repeated calls from raising WindowOpenedEvent again; opening also
            // restores the panel, so a window closed while minimized reopens expanded.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                EnablePanel();
                OnWindowOpenedEvent();
            }
        }

        public virtual void CloseWindow()
        {
            if (gameObject.activeSelf)
            {
                GetComponent<RectTransform>().anchoredPosition = initialAnchorPosition;
                gameObject.SetActive(false);
                OnWindowClosedEvent();
            }
        }

        public void ToggleMinimizeMaximizeWindow()
        {
            // Decides from the panel's state, and EnablePanel keeps the background image in step
            // with it.
            EnablePanel(!panel.activeSelf);
        }

        public void MinimizeWindow()
        {
            EnablePanel(false);
        }

        public void MaximizeWindow()
        {
            EnablePanel();
        }

        private void EnablePanel(bool isActive = true)
        {
            panel.SetActive(isActive);
            if (backgroundImage != null)
            {
                backgroundImage.enabled = isActive;
            }
        }

        private void OnWindowOpenedEvent()
        {
            var handler = WindowOpenedEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnWindowClosedEvent()
        {
            var handler = WindowClosedEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
