/*
 * Keeps a matrix that maps unit UVW coordinates onto this object's bounding box in world space. U
 * runs along X, V along Z and W along Y, followed by an extra XZ placement with rotation and
 * scale. Each Update, in edit mode as well, the matrix, its inverse and an object-space form are
 * rebuilt and set on the renderer's shared materials.
 */
using UnityEngine;


[ExecuteInEditMode()]
public class UVWToWorldXYZTransform : MonoBehaviour {

	private MeshFilter meshFilter;
	// In degrees
	[SerializeField(), Range(-180.0f, 180.0f)]
	private float worldRotation;

	private MeshRenderer meshRenderer;
	private Material[] materials;

	[SerializeField()]
	private Vector3 size = new Vector3(10, 10, 10);
	private Bounds bounds = new Bounds();

	private Matrix4x4 uv2World = Matrix4x4.identity;
	private Matrix4x4 world2uv = Matrix4x4.identity;

	// Apply a world horizontal position and scale
	[SerializeField()]
	private Vector2 worldPos = Vector2.zero;
	[SerializeField()]
	private Vector2 worldScale = Vector2.one;

	private int UV2WORLD = -1;
    private int WORLD2UV = -1;
    private int UV2OBJECT = -1;

	public Matrix4x4 UV2World {
		get {
			return uv2World;
		}
	}

    public Matrix4x4 UV2Object {
        get {
            return transform.worldToLocalMatrix * uv2World;
        }
    }

	public Matrix4x4 World2UV {
		get {
			return world2uv;
		}
	}

	void Start () {
		this.meshFilter = GetComponent<MeshFilter>();
		this.meshRenderer = GetComponent<MeshRenderer>();
		if (this.meshFilter == null) {
			// Without a mesh, the box is centred at half its height, so it spans y = 0 up to
			// size.y.
			bounds = new Bounds(new Vector3(0, size.y*0.5f, 0), size);
		}
		this.UV2WORLD = Shader.PropertyToID("_UV2World");
        this.WORLD2UV = Shader.PropertyToID("_World2UV");
        this.UV2OBJECT = Shader.PropertyToID("_UV2Object");
	}

	// Useful when we change on the editor
	void OnValidate() {
		// Rerunning Start re-reads components and rebuilds the box after inspector edits.
		this.Start();
	}
	
	void Update () {

		if (this.meshFilter != null && this.meshFilter.sharedMesh != null) {
			// Mesh bounds are in local space, and they replace the serialized size.
			this.bounds = this.meshFilter.sharedMesh.bounds;
		    this.size = this.bounds.size;
		}

		// Get our UVW vectors
		Vector3 uvw = this.bounds.min;
		Vector3 u = new Vector3(bounds.size.x, 0, 0);
		Vector3 v = new Vector3(0, 0, bounds.size.z);
		Vector3 w = new Vector3(0, bounds.size.y, 0);

		// Transform by our current position & rotation
		Vector4 pos = transform.TransformPoint(uvw);
		// The point converted to Vector4 would get w = 0, so w is set to 1 to make the translation
		// column apply.
		pos.w = 1;
		u = transform.TransformVector(u);
		v = transform.TransformVector(v);
		w = transform.TransformVector(w);

		// The world transform is in World XZ + rotation:
		Matrix4x4 worldXZ = Matrix4x4.TRS(new Vector3(worldPos.x, 0, worldPos.y), Quaternion.Euler(0, worldRotation, 0), new Vector3(worldScale.x, 1, worldScale.y));
		
		Matrix4x4 uv2Object = Matrix4x4.identity;

		uv2Object.SetColumn(0, u);
		uv2Object.SetColumn(1, v);
		uv2Object.SetColumn(2, w);
		// With no mesh, size 10 and an identity transform, UVW (0.5, 0.5, 0.5) maps to (-5 + 5, 0
		// + 5, -5 + 5) = (0, 5, 0).
		uv2Object.SetColumn(3, pos);

        // The compound transform (UVW to world)
        uv2World = worldXZ * uv2Object;
		// The inverse maps world points back to UVW for shaders using _World2UV.
		world2uv = this.uv2World.inverse;

		if (this.meshRenderer != null) {
            if (materials == null)
            {
                // The material array is cached on first use, so changes to the renderer's
                // materials afterwards are not picked up. The matrices are written to shared
                // materials, so every renderer using them sees the same values.
                this.materials = meshRenderer.sharedMaterials;
            }
            
            int count = this.materials.Length;
            for(int i = 0; i < count; i++) { 
                this.materials[i].SetMatrix(this.UV2WORLD, this.uv2World);
                this.materials[i].SetMatrix(this.WORLD2UV, this.world2uv);
                this.materials[i].SetMatrix(this.UV2OBJECT, this.UV2Object);
            }
		}
	}
}
