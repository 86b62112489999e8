// Part of the stand-in for the Unity engine.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public int depth;
        public int index;
    }
}
