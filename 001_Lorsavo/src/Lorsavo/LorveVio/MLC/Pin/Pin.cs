namespace Lorsavo.LorveVio.MLC.Pin
{
    /// <summary>
    /// A pin placed on a model by the user.
    /// </summary>
    public class Pin
    {
    }
}
