namespace Lorsavo.LorveVio.Experience.Offline
{
    /// <summary>
    /// A file to copy: where it comes from and where it goes.
    /// </summary>
    public class FileSrcDst
    {
    }
}
