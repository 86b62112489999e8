namespace Lorsavo.LorveVio.Core.Utils
{
    /// <summary>
    /// How a source size is scaled to a target size (see ScaleUtil). FitToTarget and FillToTarget
    /// are the names the page layout uses: a page has a fixed width and grows downwards, so filling
    /// it means filling its width.
    /// </summary>
    public enum ScaleType
    {
        Fit,
        FillX,
        FillY,
        FitToTarget = Fit,
        FillToTarget = FillX
    }
}
