/*
 * Drives a cull plane through a target object's materials. Awake gathers every material under the
 * target, optionally swapping in one copy per distinct material, and enables the ICS_PLANE_FADER
 * keyword. Update then writes the glow settings and the plane position and normal, interpolated
 * between start and end by progress. Enabling and disabling turn the keyword on and off, and
 * destruction frees only the copies made here.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimateableCullPlaneFader : MonoBehaviour
{

    private const string ICS_PLANE_FADER = "ICS_PLANE_FADER";

    [SerializeField]
    private GameObject targetObject;

    [SerializeField]
    private Transform start;

    [SerializeField]
    private Transform end;

    [SerializeField, Range(0, 1)]
    private float progress;

    [SerializeField]
    private bool invertCulling;

    /// <summary>
    /// When true, the material assets themselves are changed, so every other object using them
    /// fades too; when false, each distinct material is copied once.
    /// </summary>
    [SerializeField]
    private bool useSharedMaterial = true;
    [SerializeField]
    private float glowSize = 1.0f;

    [SerializeField]
    private float glowPower = 1.0f;

    [SerializeField]
    private Color glowColor = Color.white;

    private readonly List<Material> materials = new List<Material>();
    private int glowSizeId = -1;
    private int glowPowerId = -1;
    private int glowColorId = -1;
    private int invertCullingId = -1;
    private int planeOriginId = -1;
    private int planeNormalId = -1;

    public Vector3 PlanePosition
    {
        // Example: with start at (0,0,0), end at (0,2,0) and progress 0.25, the plane sits at
        // (0,0.5,0).
        get { return Vector3.Lerp(start.position, end.position, progress); }
    }

    public Vector3 PlaneNormal
    {
        // The two forward axes are blended and then renormalized, since a lerp between unit
        // vectors is shorter than one; halfway between (0,0,1) and (1,0,0) gives about
        // (0.71,0,0.71).
        get { Vector3 normal = Vector3.Lerp(start.forward, end.forward, progress); normal.Normalize();  return normal;}
    }

    private void Awake()
    {
        if (!targetObject)
        {
            targetObject = this.gameObject;
        }

        this.glowSizeId = Shader.PropertyToID("_GlowSize");
        this.glowPowerId = Shader.PropertyToID("_GlowPower");
        this.glowColorId = Shader.PropertyToID("_GlowColor");
        this.invertCullingId = Shader.PropertyToID("_InvertCulling");
        this.planeOriginId = Shader.PropertyToID("_PlaneOrigin");
        this.planeNormalId = Shader.PropertyToID("_PlaneNormal");

        var renderers = targetObject.GetComponentsInChildren<Renderer>(true);
        // Maps each source material to the one used in its place, so a material shared by several
        // renderers or slots is copied only once.
        var materialDictionary = new Dictionary<Material, Material>();

        foreach (var renderer in renderers)
        {
            var sharedMaterials = renderer.sharedMaterials;

            for (int i = 0; i < sharedMaterials.Length; ++i)
            {
                var sourceMaterial = sharedMaterials[i];
                Material material;

                // An empty slot has nothing to fade and stays empty
                if (sourceMaterial == null)
                {
                    continue;
                }

                if (!materialDictionary.TryGetValue(sourceMaterial, out material))
                {
                    material = this.useSharedMaterial ? sourceMaterial : new Material(sourceMaterial);

                    if (!this.useSharedMaterial)
                    {
                        material.name += " (Instance)";
                    }
                    
                    materialDictionary[sourceMaterial] = material;
                }

                sharedMaterials[i] = material;
            }

            // The array from sharedMaterials is a copy, so it must be assigned back for the swap
            // to take effect.
            renderer.sharedMaterials = sharedMaterials;
        }

        materials.Clear();
        materials.Capacity = materialDictionary.Count;
        materials.AddRange(materialDictionary.Values);

        for (int i = 0; i < materials.Count; ++i)
        {
            materials[i].EnableKeyword(ICS_PLANE_FADER);
        }   
    }

	private void Update () {
		if (!start || !end)
        {
            return;
        }

        // Range only limits the inspector, so values set from code or animation are clamped here
        // before use.
        progress = Mathf.Clamp01(progress);
        UpdateMaterials();
	}

    private void UpdateMaterials()
    {
        var planePosition = PlanePosition;
        var planeNormal = PlaneNormal;

        for (int i = 0; i < materials.Count; ++i)
        {
            var material = materials[i];
            material.SetFloat(this.glowSizeId, this.glowSize);
            material.SetFloat(this.glowPowerId, this.glowPower);
            material.SetColor(this.glowColorId, this.glowColor);

            // The culling direction reaches the shader as -1 when inverted and 1 otherwise.
            material.SetInt(this.invertCullingId, invertCulling ? -1 : 1);
            material.SetVector(this.planeOriginId, planePosition);
            material.SetVector(this.planeNormalId, planeNormal);
        }
    }

    private void OnEnable()
    {
        for (int i = 0; i < materials.Count; ++i)
        {
            materials[i].EnableKeyword(ICS_PLANE_FADER);
        }

        if (start && end)
        {
            UpdateMaterials();
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < materials.Count; ++i)
        {
            materials[i].DisableKeyword(ICS_PLANE_FADER);
        }
    }

    private void OnDestroy()
    {
        // Shared materials are left alone; only the copies made in Awake are destroyed.
        if (!this.useSharedMaterial)
        {
            foreach (var material in materials)
            {
                Destroy(material);
            }

            materials.Clear();
        }
    }
}
