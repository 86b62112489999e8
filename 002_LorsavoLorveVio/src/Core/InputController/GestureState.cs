/*
 * The phases of a gesture event: its start, each change and its end.
 */
namespace Lorsavo.LorveVio.Core.InputController
{
	public enum GestureState
	{
		Began,
		Updated,
		Ended
	}
}
