/*
 * The history action that hides its scene.
 */
namespace Lorsavo.LorveVio.MLC
{
    public class ActionHideScene : IExecutable
    {
        private readonly Scene scene;

        public ActionHideScene(Scene scene)
        {
            this.scene = scene;
        }

        public void Execute()
        {
            scene.Hide();
        }
    }
}
