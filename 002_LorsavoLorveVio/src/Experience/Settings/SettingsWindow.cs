/*
 * Declares a window type that adds no members of its own to WindowBehaviour.
 */
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.InputController;

namespace Lorsavo.LorveVio.Experience.Settings
{
	public class SettingsWindow : WindowBehaviour
	{

	}
}
