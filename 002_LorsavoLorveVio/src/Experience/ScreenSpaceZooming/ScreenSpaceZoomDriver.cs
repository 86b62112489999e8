using Lorsavo.LorveVio.Core;

namespace Lorsavo.LorveVio.Experience.ScreenSpaceZooming
{
    /// <summary>
    /// An input that drives the screen-space zoom; it can be switched off, e.g. while a state
    /// transition runs.
    /// </summary>
    public class ScreenSpaceZoomDriver : Module
    {
        public void SetActive(bool active)
        {
            enabled = active;
        }
    }
}
