#if UNITY_5_5_OR_NEWER
using UnityEngine;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.InputController;

using IoC = Lorsavo.LorveVio.Core.IoC.IoCContainer;

namespace Lorsavo.LorveVio.Experience.Settings
{
	public class SettingsController : MonoBehaviourWithLogger
	{
		[SerializeField] private WindowBehaviour settingsWindow;

		private const float RecognizerDuration = 2f;
		private const float RecognizerAngle = 4.0840707f;
		private const float RecognizerRadius = 1f;
		private static readonly Vector2 RotationStartAxis = new Vector2(0f, -1f);

		private enum ActivationState
		{
			Circle,
			Taps,
			Recognized,
		}

		#region IoC
		[Core.IoC.Inject]
		protected NativeInputController touchController;
		#endregion

		private ActivationState activationState;
		private float recognizerStartTime;

		private Vector2 centerPosition;
		private Vector2 currentAxis;
		private float rotationAngle;
		private float circleRadiusSquared;

		private int tapCount;

		#region MonoBehaviour
		private void Awake()
		{
			IoC.Instance.BuildUp(this);
		}

		private void OnEnable()
		{
			recognizerStartTime = Time.unscaledTime;
			activationState = ActivationState.Circle;
		}

		private void Update()
		{
			if (activationState == ActivationState.Recognized)
			{
				activationState = ActivationState.Circle;
			}

			var touch = touchController.CurrentTouch;
			if (touch == null)
			{
				return;
			}

			if (!IsRecognizerTimeValid)
			{
				activationState = ActivationState.Circle;
			}

			switch (activationState)
			{
				case ActivationState.Circle:
					RecognizeCircleGesture(touch);
					break;
				case ActivationState.Taps:
					RecognizeTaps(touch);
					break;
			}
		}
		#endregion

		private bool IsRecognizerTimeValid
		{
			get { return Time.unscaledTime - recognizerStartTime <= RecognizerDuration; }
		}

		private float RecognizerRadiusInPixels
		{
			get { return touchController.DotsPerCentimeter * RecognizerRadius; }
		}

		private void RecognizeCircleGesture(NativeTouch touch)
		{
			switch (touch.State)
			{
				case GestureState.Began:
					recognizerStartTime = Time.unscaledTime;
					centerPosition = new Vector2(touch.Position.x, touch.Position.y + RecognizerRadiusInPixels);
					currentAxis = RotationStartAxis;
					rotationAngle = 0f;
					tapCount = 0;
					break;

				case GestureState.Updated:
					UpdateRotationAngle(touch.Position);
					break;

				case GestureState.Ended:
					UpdateRotationAngle(touch.Position);
					if (rotationAngle > RecognizerAngle)
					{
						activationState = ActivationState.Taps;
						var radiusVector2d = touch.Position - centerPosition;
						var circleRadiusSquared = RecognizerRadiusInPixels * RecognizerRadiusInPixels * 3f;
						this.circleRadiusSquared = Mathf.Max(circleRadiusSquared, Vector2.Dot(radiusVector2d, radiusVector2d));
					}
					else
					{
						activationState = ActivationState.Circle;
					}

					break;
			}
		}

		private void UpdateRotationAngle(Vector2 position)
		{
			var newAxis = (position - centerPosition).normalized;
			var cos = Mathf.Clamp01(Vector2.Dot(currentAxis, newAxis));
			var direction = Mathf.Sign((newAxis.x * currentAxis.y) - (newAxis.y * currentAxis.x));
			var angleStep = Mathf.Acos(cos);
			rotationAngle += angleStep * direction;
			currentAxis = newAxis;
		}

		private void RecognizeTaps(NativeTouch touch)
		{
			if (touch.State != GestureState.Ended)
			{
				return;
			}

			var radiusVector2d = touch.Position - centerPosition;
			if (Vector2.Dot(radiusVector2d, radiusVector2d) > circleRadiusSquared)
			{
				activationState = ActivationState.Circle;
				return;
			}

			tapCount++;
			if (tapCount >= 2)
			{
				activationState = ActivationState.Recognized;
				settingsWindow.OpenWindow();
			}
		}
	}
}
#endif
