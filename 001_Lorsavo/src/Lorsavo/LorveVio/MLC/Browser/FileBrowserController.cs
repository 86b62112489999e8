namespace Lorsavo.LorveVio.MLC.Browser
{
    /// <summary>
    /// The controller of the file browser.
    /// </summary>
    public class FileBrowserController
    {
        public FileBrowserController(FileBrowser fileBrowser)
        {
            FileBrowser = fileBrowser;
        }

        public FileBrowser FileBrowser { get; private set; }
    }
}
