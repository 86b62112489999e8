/*
 * A slideshow page with an id and a link to its slideshow; both are set in the constructor and
 * cannot change afterward.
 */
namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// A page of a slideshow.
    /// </summary>
    public class SlideshowPage : IEntity
    {
        public SlideshowPage(string id, Slideshow slideshow)
        {
            Id = id;
            Slideshow = slideshow;
        }

        public string Id { get; private set; }

        public Slideshow Slideshow { get; private set; }
    }
}
