namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// This interface defines the basic model object.
    /// </summary>
    public interface IViewPoint: IEntity
    {
        string Name { get; }

        /// <summary>
        /// Gets the view.
        /// </summary>
        View View { get; }

        /// <summary>
        /// This property links the model object with the corresponding controller instance.
        /// </summary>
        IViewPointController ViewPointController { get; set; }

        /// <summary>
        /// Initialize the object instance.
        /// </summary>
        void Initialize();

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
