namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A tracking target of an AR scene.
    /// </summary>
    public class Target : IEntity
    {
        public Target(string id, ARScene scene)
        {
            Id = id;
            Scene = scene;
        }

        public string Id { get; private set; }

        public ARScene Scene { get; private set; }
    }
}
