/*
 * Entity lifecycle states from initialized through hidden, with fixed integer values.
 */
namespace Lorsavo.LorveVio.MLC
{
    public enum EntityState
    {
        Initialized = 0,
        Loading = 1,
        Loaded = 2,
        FadingIn = 3,
        Visible = 4,
        FadingOut = 5,
        Hidden = 6
    }
}
