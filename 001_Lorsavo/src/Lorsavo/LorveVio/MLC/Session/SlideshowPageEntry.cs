namespace Lorsavo.LorveVio.MLC.Session
{
    /// <summary>
    /// A session entry for a slideshow page, recording its page number.
    /// </summary>
    public class SlideshowPageEntry : SessionEntry
    {
        public SlideshowPageEntry(string sessionId, string entryType, string id, ActionType actionType, int pageNumber)
            : base(sessionId, entryType, id, actionType)
        {
            PageNumber = pageNumber;
        }

        public int PageNumber { get; private set; }
    }
}
