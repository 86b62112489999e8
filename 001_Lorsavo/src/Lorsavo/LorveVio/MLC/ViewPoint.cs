namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A point of view onto a view; its controller shows and hides it.
    /// ViewPointController must be assigned before Initialize.
    /// </summary>
    public class ViewPoint : IViewPoint
    {
        public ViewPoint(string id, string name, View view)
        {
            Id = id;
            Name = name;
            View = view;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public View View { get; private set; }

        public IViewPointController ViewPointController { get; set; }

        public void Initialize()
        {
            ViewPointController.Initialize(this);
        }

        public void Show()
        {
            ViewPointController.Show();
        }

        public void Hide()
        {
            ViewPointController.Hide();
        }
    }
}
