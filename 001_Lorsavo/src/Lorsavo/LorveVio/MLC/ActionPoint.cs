namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A point of interaction placed in a scene layer.
    /// </summary>
    public class ActionPoint : IEntity
    {
        public ActionPoint(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}
