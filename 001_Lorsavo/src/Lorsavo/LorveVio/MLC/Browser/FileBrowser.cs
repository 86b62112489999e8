namespace Lorsavo.LorveVio.MLC.Browser
{
    /// <summary>
    /// The browser of the user's files.
    /// </summary>
    public class FileBrowser
    {
    }
}
