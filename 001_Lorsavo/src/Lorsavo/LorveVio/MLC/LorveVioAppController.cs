namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// The controller of the app model.
    /// </summary>
    public class LorveVioAppController
    {
        public LorveVioAppController(LorveVioApp lorveVioApp)
        {
            LorveVioApp = lorveVioApp;
        }

        public LorveVioApp LorveVioApp { get; private set; }
    }
}
