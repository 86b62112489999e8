// Part of the stand-in for the Unity engine.
namespace UnityEngine.EventSystems
{
    public class Physics2DRaycaster : PhysicsRaycaster
    {
    }
}
