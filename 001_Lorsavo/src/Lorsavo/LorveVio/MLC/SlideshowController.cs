namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// The controller of a slideshow.
    /// </summary>
    public class SlideshowController
    {
        public SlideshowController(Slideshow slideshow)
        {
            Slideshow = slideshow;
        }

        public Slideshow Slideshow { get; private set; }
    }
}
