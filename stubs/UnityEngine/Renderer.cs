// Part of the stand-in for the Unity engine. Holds materials (nothing is drawn); `materials`/`material` make
// per-renderer copies on first use as Unity does; Instantiate's copy keeps the materials. `bounds` is the world
// box of the MeshFilter's mesh.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material[] shared = new Material[0];
        readonly HashSet<Material> instances = new HashSet<Material>();

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++)
                {
                    if (shared[i] == null || instances.Contains(shared[i])) continue;
                    shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                    instances.Add(shared[i]);
                }
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; }
        }

        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; }
        }

        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = filter.sharedMesh.bounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                var world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
                    world.Encapsulate(m.MultiplyPoint3x4(corner));
                }
                return world;
            }
        }
    }
}
