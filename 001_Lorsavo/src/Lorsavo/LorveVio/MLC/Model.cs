/*
 * A model placed in a view: its Unity model (the loaded object) and the level at which it loads.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public class Model : IEntity
    {
        public Model(string id, View view)
        {
            Id = id;
            View = view;
            LoadLevel = ModelLoadLevel.SceneShow;
        }

        public string Id { get; private set; }

        public View View { get; private set; }

        public UnityModel UnityModel { get; set; }

        public ModelLoadLevel LoadLevel { get; set; }

        public Transform Transform
        {
            get { return UnityModel.GameObject != null ? UnityModel.GameObject.transform : null; }
        }
    }
}
