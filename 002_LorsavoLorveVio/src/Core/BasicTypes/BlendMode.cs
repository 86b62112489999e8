namespace Lorsavo.LorveVio.Core.BasicTypes
{
    /// <summary>
    /// The rendering modes of Unity's Standard shader, in the order of its "_Mode" property.
    /// </summary>
    public enum BlendMode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent
    }
}
