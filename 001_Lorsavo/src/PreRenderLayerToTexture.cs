/*
 * Draws only the named dynamic layers into a RenderTexture whenever the current camera is about to
 * draw this mesh. OnEnable takes a reference on each layer and OnDisable releases it. A hidden,
 * inactive camera is created once, then copies the viewing camera's settings each time before
 * rendering the combined layer mask.
 */
using System.Collections.Generic;
using System.Text;
using DynamicUnityLayers;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class PreRenderLayerToTexture : MonoBehaviour {

	// The texture the dynamic layers are rendered into
	[SerializeField()]
	private RenderTexture renderTexture;

	// Optionally copy the background
	[SerializeField()]
	private bool copyBackground;

	// Background camera
	private Camera backgroundCamera;
	
	[SerializeField()]
	private string[] dynamicLayerNames = new string[0];

	[SerializeField()]
	private CameraClearFlags clearFlags = CameraClearFlags.SolidColor;

	[SerializeField()]
	private Color backgroundColor = Color.black;

	private List<IDynamicLayer> layers = new List<IDynamicLayer>();

	private void OnEnable() {
		// OnDisable releases the layers but keeps the list, so clearing here stops a re-enable
		// from holding duplicates.
		this.layers.Clear();
		foreach (string layerName in dynamicLayerNames) {
			IDynamicLayer dynamicLayer = DynamicUnityLayerManager.Instance.GetLayer(layerName);
			if (dynamicLayer != null) {
				layers.Add(dynamicLayer);
			}
		}
	}

    // Create the background camera that will only render the unity dynamic layer
	// and render to the texture
	private Camera GetCamera(Camera cam) {
		// Combine all the layers
		int layerMask = 0;
		int layerCount = layers.Count;
		for (int i=0; i<layerCount; i++) {
			// Masks are OR-combined, so layers 20 and 22 give (1 << 20) | (1 << 22).
			layerMask |= this.layers[i].CullMask;
		}

		// Create a scene and camera to service this
		if (this.backgroundCamera == null) {

			// The camera name joins the layer names, so layers a and b give
			// "DynamicLayerCamera_a_b_".
			StringBuilder layerNames = new StringBuilder("DynamicLayerCamera_");
			for (int i=0; i<layerCount; i++) {
				layerNames.Append(this.layers[i].Name);
				layerNames.Append("_");
			}

			// Create a new game object that is not saved
			GameObject cameraObject = new GameObject(layerNames.ToString(), typeof(Camera));
			cameraObject.hideFlags = HideFlags.DontSave;
			// Because the object is inactive, the camera never draws on its own and renders only
			// through the explicit Render call.
			cameraObject.SetActive(false);
			this.backgroundCamera = cameraObject.GetComponent<Camera>();
		}
	
		// Copy over
		this.backgroundCamera.CopyFrom(cam);
		this.backgroundCamera.cullingMask = layerMask;
		this.backgroundCamera.clearFlags = this.clearFlags;
		this.backgroundCamera.backgroundColor = this.backgroundColor;
		this.backgroundCamera.targetTexture = renderTexture;
        // !!! Force the aspect ratio
		this.backgroundCamera.aspect = cam.aspect;
		return this.backgroundCamera;
	}

	private void OnWillRenderObject() {
		// We want to work on the main camera that is rendering us
		Camera cam = Camera.current;
		if (cam == null) {
			return;
		}

		// The copied background survives only if clearFlags does not clear the colour buffer
		// before the layers are drawn.
		if (copyBackground && cam.targetTexture != null) {
			Graphics.Blit(cam.targetTexture, this.renderTexture);
		}
	
		// Render the dynamic layer into our render target
		Camera pass2 = GetCamera(cam);
		pass2.Render();
	}

    void OnDisable() {
        foreach(IDynamicLayer dynamicLayer in this.layers) {
            // Each Release pairs with the GetLayer done in OnEnable, so the shared reference
            // counts stay balanced.
            dynamicLayer.Release();
        }
	}

	private void OnDestroy() {
		if (backgroundCamera != null) {
			// The camera object is saved with DontSave, so it is destroyed explicitly here.
			Destroy(backgroundCamera.gameObject);
		}
	}

}
