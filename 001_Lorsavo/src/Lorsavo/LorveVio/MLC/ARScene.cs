using Lorsavo.LorveVio.MLC.Session;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A scene shown in augmented reality, over the camera image.
    /// </summary>
    public class ARScene : Scene
    {
        public ARScene(string id, LorveVioApp lorveVioApp, ISessionManager sessionManager)
            : base(id, lorveVioApp, sessionManager)
        {
        }
    }
}
