namespace Lorsavo.LorveVio.MLC.Settings
{
    /// <summary>
    /// The settings screen of the app.
    /// </summary>
    public class SettingsScreen
    {
    }
}
