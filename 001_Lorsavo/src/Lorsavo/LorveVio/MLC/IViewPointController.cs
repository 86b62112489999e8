namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// This interface defines for a view point controller the behavior.
    /// </summary>
    public interface IViewPointController
    {
        /// <summary>
        /// Gets the camera controller.
        /// </summary>
        CameraController CameraController { get; }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        void Initialize(IViewPoint viewPoint);

        /// <summary>
        /// Shows this instance.
        /// </summary>
        void Show();

        /// <summary>
        /// Hides this instance.
        /// </summary>
        void Hide();
    }
}
