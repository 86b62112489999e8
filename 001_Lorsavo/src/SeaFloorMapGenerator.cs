/*
 * Builds a Perlin-noise sea-floor texture once at Start and hands it to every material that has
 * _DisplacementMap. Each frame it scrolls _UVOffset by speed times elapsed time. The texture holds
 * the height in red and central differences of that height along U and V in green and blue.
 */
using UnityEngine;

public class SeaFloorMapGenerator : MonoBehaviour {

	private Texture2D displacementMap;

    [SerializeField()]
	private MeshRenderer[] meshRenderers;

	[SerializeField()]
	private int height = 128;
	[SerializeField()]
	private int length = 128;
	[SerializeField()]
	private Vector2 scale = new Vector2(1,1);
	[SerializeField()]
	private Vector2 speed = new Vector2(0.1f, 0);
 
	void Start() {

		this.CreateTexture();
		this.CreateDisplacementMap(this.displacementMap);
	
		foreach (MeshRenderer renderer in meshRenderers) {
			// This lookup is repeated for every renderer and its result is not used afterwards.
			UVWToWorldXYZTransform uvw = this.GetComponent<UVWToWorldXYZTransform>();
			// Reading renderer.materials gives per-renderer material instances, so the texture is
			// set on those instances and not on shared assets.
			foreach(Material material in renderer.materials) {
				if (material.HasProperty("_DisplacementMap")) {
					material.SetTexture("_DisplacementMap", this.displacementMap);
				}
			}
		}
	}

	void Update() {
		foreach (MeshRenderer renderer in meshRenderers) {
			foreach(var material in renderer.materials) {
				if (material.HasProperty("_UVOffset")) {
					// The offset grows with time: speed (0.1, 0) at 5 seconds gives (0.5, 0).
					material.SetVector("_UVOffset", this.speed * Time.time);
				}
			}
		}
	}

	private Texture2D CreateTexture() {
		if (this.displacementMap != null) {
			if (Application.isEditor) {
				// In the editor, immediate destruction is used because delayed Destroy is meant
				// for play mode.
				DestroyImmediate(this.displacementMap);
			} else {
				Destroy(this.displacementMap);
			}
		}
		// Create a half float displacement map
		this.displacementMap = new Texture2D(this.length, this.height, TextureFormat.RGBAHalf, false, true);
		this.displacementMap.name = "GeneratedDisplacementMap";
        this.displacementMap.hideFlags = HideFlags.DontSave;
        
        return this.displacementMap;
	}

	void CreateDisplacementMap(Texture2D tex) {
		int count = tex.width * tex.height;
		float ratio = (float)tex.width/(float)tex.height;
		float u_scale = scale.x * ratio;
		float v_scale = scale.y;
		Color[] pixels = new Color[count];
		for (int i = 0; i < count; i++) {
			// Pixels are row-major: with width 128, i = 130 gives u = 2/128 and v = 1/128.
			float u = (float)(i % tex.width)/(float)tex.width;
			float v = (float)(i / tex.width)/(float)tex.height;
			// Noise scales U by the aspect ratio, so features keep their proportions on a
			// non-square texture.
			pixels[i] = new Color(Mathf.PerlinNoise(u*u_scale, v*v_scale), 0, 0, 1.0f);
		}
		// Calc the normals
		for(int v = 1; v < tex.height-1; v++) {
			for (int u=1; u < tex.width-1; u++) {
				int i = tex.width * v + u;
				
				// dU
				pixels[i].g = pixels[i+1].r - pixels[i-1].r;
                // dV
				pixels[i].b = pixels[i+tex.width].r - pixels[i-tex.width].r;
            }
		}
        tex.SetPixels(pixels);
		// Apply uploads the pixel data to the GPU, and the materials only see it after this call.
		tex.Apply();
	}

    private void OnDestroy()
    {
        if (this.displacementMap != null)
        {
            Destroy(this.displacementMap);
        }
    }
}
