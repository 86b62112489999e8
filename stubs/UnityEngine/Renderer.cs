// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] materials = new Material[0];

        public Material[] sharedMaterials { get { return (Material[])materials.Clone(); } set { materials = value ?? new Material[0]; } }
    }
}
