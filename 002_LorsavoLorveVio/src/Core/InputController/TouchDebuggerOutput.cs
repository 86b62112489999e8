namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	/// Marks the object that shows the touch debug output, so that the settings find it through the
	/// MatchMaker and switch it on and off.
	/// </summary>
	public class TouchDebuggerOutput : Module
	{
	}
}
