using Lorsavo.LorveVio.MLC.Session;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A scene shown in virtual reality, with its own camera.
    /// </summary>
    public class VRScene : Scene
    {
        public VRScene(string id, LorveVioApp lorveVioApp, ISessionManager sessionManager)
            : base(id, lorveVioApp, sessionManager)
        {
        }
    }
}
