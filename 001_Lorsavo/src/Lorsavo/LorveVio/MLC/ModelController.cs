namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// The controller of a model.
    /// </summary>
    public class ModelController
    {
        public ModelController(Model model)
        {
            Model = model;
        }

        public Model Model { get; private set; }
    }
}
