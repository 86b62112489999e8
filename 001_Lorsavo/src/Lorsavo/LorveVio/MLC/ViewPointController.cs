namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// Holds the view point, its camera and whether it is shown.
    /// </summary>
    public class ViewPointController : IViewPointController
    {
        public ViewPointController()
        {
            CameraController = new CameraController();
        }

        public CameraController CameraController { get; private set; }

        public IViewPoint ViewPoint { get; private set; }

        public bool IsVisible { get; private set; }

        public void Initialize(IViewPoint viewPoint)
        {
            ViewPoint = viewPoint;
        }

        public void Show() { IsVisible = true; }

        public void Hide() { IsVisible = false; }
    }
}
