/*
 * The kinds of gesture that can trigger something: drag, swipe or zoom.
 */
namespace Lorsavo.LorveVio.Core.InputController
{
	public enum GestureTriggerType
	{
		Drag,
		Swipe,
		Zoom
	}
}
