namespace Lorsavo.LorveVio.MLC.DataFormat
{
    /// <summary>
    /// The references a built object is linked to after all objects are built.
    /// </summary>
    public class LateBinding
    {
    }
}
