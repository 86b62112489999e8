/*
 * Component that, when enabled on a Windows standalone or UWP player, turns off the TouchScript
 * input source that does not fit the device: the mouse source when touch is supported, otherwise
 * the mobile source. It also exposes a serialized tap duration. Instance points at the component
 * enabled most recently.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using TouchScript.InputSources;
using TouchScript.InputSources.InputHandlers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lorsavo.LorveVio.Core.InputController
{
	public class InputSystemBehaviour : MonoBehaviourWithLogger
	{
		public static InputSystemBehaviour Instance { get; private set; }

		public float TapDuration
		{
			get { return tapDuration; }
		}

		private void OnEnable()
		{
			Instance = this;
			// On every other platform both input sources keep the enabled state set in the
			// inspector.
			switch (Application.platform)
			{
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WSAPlayerX86:
				case RuntimePlatform.WSAPlayerX64:
				case RuntimePlatform.WSAPlayerARM:
					if (IsTouchSupported())
					{
						EnableMouseInput(false);
					}
					else
					{
						EnableMobileInput(false);
					}
					break;

				default:
					break;
			}
		}

		private void OnDisable()
		{
			// Disabling any instance clears Instance, even one that a later-enabled component has
			// already replaced.
			Instance = null;
		}

		private void EnableMouseInput(bool enable)
		{
			Log.InfoFormat("EnableMouseInput: {0} on platform: {1}", enable, Application.platform);
#pragma warning disable 618
			mouseInput.enabled = enable;
#pragma warning restore 618
		}

		private void EnableMobileInput(bool enable)
		{
			Log.InfoFormat("EnableMobileInput: {0} on platform: {1}", enable, Application.platform);
#pragma warning disable 618
			mobileInput.enabled = enable;
#pragma warning restore 618
		}

		private bool IsTouchSupported()
		{
			return Input.touchSupported;
		}

		[SerializeField]
		private MobileInput mobileInput;

		[SerializeField]
		private MouseInput mouseInput;

		private InputSystemBehaviour inputSystemInstance;

		[SerializeField]
		private float tapDuration = 0.5f;
	}
}
