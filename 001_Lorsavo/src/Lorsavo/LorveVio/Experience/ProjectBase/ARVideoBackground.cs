/*
 * Shows the live camera image behind the scene each frame while the tracker is running. Awake
 * fills injected fields from the IoC container and creates one material from the serialized
 * shader. Update copies the tracker's latest frame texture and its crop rectangle into the
 * RawImage. It then rotates and scales the image to match the tracker's screen orientation. While
 * the tracker is off, Update returns early and the image keeps whatever it was last given.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Tracker;
using Lorsavo.LorveVio.Experience.ScreenSpaceZooming;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.ProjectBase {
	public class ARVideoBackground : MonoBehaviourWithLogger {
		public ScreenSpaceZoom zoomer;

		[Inject]
		protected ITracker tracker;

		[SerializeField]
		private Shader shader;

		[SerializeField]
		private RawImage image;

		[SerializeField]
		private Camera backgroundCamera;

		private Material backgroundMaterial;

		private Rect uvRect;

		private void Awake() {
			IoCContainer.Instance.BuildUp(this);
			// The material is created once here, and every Update assigns this same instance to
			// the image.
			backgroundMaterial = new Material(shader);
		}

		private void Update() {
			if(tracker.TrackerStatus == TrackerStatus.Off) {
				return;
			}

			// Update background material with latest frame color
			uvRect.Set(tracker.FrameOffset.x, tracker.FrameOffset.y, tracker.FrameScale.x, tracker.FrameScale.y);
			// The offset becomes the rect's x and y, and the scale becomes its width and height,
			// so only part of the texture is shown. For example, offset (0.1, 0) with scale (0.8,
			// 1) shows the middle 80% of the frame horizontally.
			image.uvRect = uvRect;
			image.material = backgroundMaterial;
			image.texture = tracker.CameraFrameTexture;

			// Rotate and scale RawImage according to screen orientation
			switch(tracker.ScreenOrientation) {
				case ScreenOrientation.LandscapeLeft:
					image.rectTransform.localScale = Vector3.one;
					image.rectTransform.localEulerAngles = Vector3.zero;
					break;
				case ScreenOrientation.LandscapeRight:
					image.rectTransform.localScale = Vector3.one;
					image.rectTransform.localEulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
					break;
				case ScreenOrientation.Portrait:
					// Portrait rotates the image a quarter turn, so the axes swap roles. On a
					// 1080x1920 screen the x scale is 1920/1080 ≈ 1.78 and the y scale is
					// 1080/1920 = 0.5625, which makes a screen-sized rect fit the screen again
					// after it is rotated.
					image.rectTransform.localScale = new Vector3((float) Screen.height / Screen.width, (float) Screen.width / Screen.height, 1.0f);
					image.rectTransform.localEulerAngles = new Vector3(0.0f, 0.0f, 270.0f);
					break;
				case ScreenOrientation.PortraitUpsideDown:
					image.rectTransform.localScale = new Vector3((float) Screen.height / Screen.width, (float) Screen.width / Screen.height, 1.0f);
					image.rectTransform.localEulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
					break;
				// Any other orientation value falls back to an unrotated, unscaled image.
				default:
					image.rectTransform.localScale = Vector3.one;
					image.rectTransform.localEulerAngles = Vector3.zero;
					break;
			}
		}
	}
}
