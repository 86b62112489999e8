namespace Lorsavo.LorveVio.MLC.Settings
{
    /// <summary>
    /// The controller of the settings screen.
    /// </summary>
    public class SettingsScreenController
    {
        public SettingsScreenController(SettingsScreen settingsScreen)
        {
            SettingsScreen = settingsScreen;
        }

        public SettingsScreen SettingsScreen { get; private set; }
    }
}
