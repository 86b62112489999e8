namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A slideshow of the app: pages of rows of text, image and video items.
    /// </summary>
    public class Slideshow : IEntity
    {
        public Slideshow(string id, string name, LorveVioApp lorveVioApp)
        {
            Id = id;
            Name = name;
            LorveVioApp = lorveVioApp;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public LorveVioApp LorveVioApp { get; private set; }
    }
}
