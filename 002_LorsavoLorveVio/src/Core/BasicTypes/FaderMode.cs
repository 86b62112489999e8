namespace Lorsavo.LorveVio.Core.BasicTypes
{
    /// <summary>
    /// The cull fader a Standard shader material runs in (Off: not fading).
    /// </summary>
    public enum FaderMode
    {
        Off,
        Plane,
        Cube,
        Sphere
    }
}
