using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;

namespace Lorsavo.LorveVio.Core.InputController
{
	/// <summary>
	/// The touch-debug overlay: while its game object is active, each begin and end of the current
	/// touch is written to the log with its position. It registers in the MatchMaker, where the
	/// system window finds it to switch it on and off.
	/// </summary>
	public class TouchDebuggerOutput : MonoBehaviourWithLogger
	{
		[Inject]
		protected NativeInputController inputController;

		private void Awake()
		{
			IoCContainer.Instance.BuildUp(this);
			MatchMaker matchMaker;
			if (IoCContainer.Instance.TryResolve(out matchMaker))
			{
				matchMaker.Register(this);
			}
		}

		private void Update()
		{
			var touch = inputController.CurrentTouch;
			if (touch != null && touch.State != GestureState.Updated)
			{
				Log.Debug("Touch " + touch.State + " at " + touch.Position);
			}
		}
	}
}
