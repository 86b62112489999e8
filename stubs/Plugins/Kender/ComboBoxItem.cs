// Stand-in for the Kender.uGUI ComboBox plug-in: one entry of the list.
namespace Kender.uGUI
{
    public class ComboBoxItem
    {
        public string Caption;

        public ComboBoxItem(string caption)
        {
            Caption = caption;
        }
    }
}
