// Part of the stand-in for the Unity engine. Nothing is rendered: a camera keeps its settings, and its
// projection is computed from them until one is set.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        Matrix4x4? customProjection;
        float? customAspect;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;

        public float aspect
        {
            get { return customAspect ?? (Screen.height > 0 ? (float)Screen.width / Screen.height : 1f); }
            set { customAspect = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get { return customProjection ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
            set { customProjection = value; }
        }

        public void ResetProjectionMatrix() { customProjection = null; }
    }
}
