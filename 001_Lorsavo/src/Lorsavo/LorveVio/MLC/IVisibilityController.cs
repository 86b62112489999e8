using System;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// This interface defines a controller, which can be used to control the visibility of a content.
    /// </summary>
    /// <remarks>Since Unity3D uses a MonoBehaviour for the the same purpose, the controller is responsible for controlling
    /// the content by using this MonoBehaviour.</remarks>
    public interface IVisibilityController
    {
        /// <summary>
        /// The id of the controlled content.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Event is raised when a fade in started.
        /// </summary>
        event EventHandler<EventArgs> FadeInStartedEvent;

        /// <summary>
        /// Event is raised when a fade in ended.
        /// </summary>
        event EventHandler<EventArgs> FadeInEndedEvent;

        /// <summary>
        /// Event is raised when a fade out started.
        /// </summary>
        event EventHandler<EventArgs> FadeOutStartedEvent;

        /// <summary>
        /// Event is raised when a fade out ended.
        /// </summary>
        event EventHandler<EventArgs> FadeOutEndedEvent;

        /// <summary>
        /// Initializes this controller.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Shows this controlled content.
        /// </summary>
        void Show();

        /// <summary>
        /// Shows this controlled content immediate - without animation.
        /// </summary>
        void ShowImmediate();

        /// <summary>
        /// Hides this controlled content.
        /// </summary>
        void Hide();

        /// <summary>
        /// Hides this controlled content immediate - without animation.
        /// </summary>
        void HideImmediate();
    }
}
