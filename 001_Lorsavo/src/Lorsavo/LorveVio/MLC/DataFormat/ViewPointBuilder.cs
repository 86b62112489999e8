namespace Lorsavo.LorveVio.MLC.DataFormat
{
    /// <summary>
    /// Builds the view point of a view from its config. The view point takes the view's id and
    /// name; the config stays with the builder for the caller that knows its type.
    /// </summary>
    public class ViewPointBuilder<T> : IBuilder<IViewPoint>
    {
        private readonly View view;

        public ViewPointBuilder(View view, T config)
        {
            this.view = view;
            Config = config;
        }

        public T Config { get; private set; }

        public IViewPoint Instance { get; private set; }

        public IViewPoint Create()
        {
            Instance = new ViewPoint(view.Id, view.Name, view);
            return Instance;
        }

        /// <summary>
        /// A view point is bound to its view when it is created, so nothing is left to link.
        /// </summary>
        public void Link(LorveVioApp app, LateBinding binding)
        {
        }
    }
}
