// Part of the stand-in for the Unity engine. Without a camera (a screen-space overlay canvas) a
// screen point lies on the rectangle's plane at the same x and y.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
                return true;
            }
            var ray = cam.ScreenPointToRay(screenPoint);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float enter;
            worldPoint = Vector3.zero;
            if (!plane.Raycast(ray, out enter)) return false;
            worldPoint = ray.GetPoint(enter);
            return true;
        }
    }
}
