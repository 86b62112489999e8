/*
 * A view of a scene: a set of models shown together.
 */
namespace Lorsavo.LorveVio.MLC
{
    public class View : IEntity
    {
        public View(string id, string name, Scene scene)
        {
            Id = id;
            Name = name;
            Scene = scene;
            Models = new EntityCollection<Model>();
        }

        public string Id { get; private set; }

        public string Name { get; set; }

        public Scene Scene { get; private set; }

        public EntityCollection<Model> Models { get; private set; }

        /// <summary>
        /// Hides the models that show this view.
        /// </summary>
        public void Hide()
        {
            foreach (Model model in Models)
            {
                if (model.UnityModel.ActiveView == this)
                {
                    model.UnityModel.HideImmediate();
                }
            }
        }
    }
}
