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

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public Shader replacementShader { get; private set; }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // The camera whose render callbacks run (set during RenderAll).
        public static Camera current { get; private set; }

        public void SetReplacementShader(Shader shader, string replacementTag) { replacementShader = shader; }
        public void ResetReplacementShader() { replacementShader = null; }

        // A ray from the near plane through the screen point (pixels), by the inverse projection and the camera's pose.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = 2f * position.x / Screen.width - 1f, y = 2f * position.y / Screen.height - 1f;
            Matrix4x4 inv = projectionMatrix.inverse;
            Vector3 near = inv.MultiplyPoint(new Vector3(x, y, -1f)), far = inv.MultiplyPoint(new Vector3(x, y, 1f));
            near.z = -near.z;
            far.z = -far.z;
            Vector3 origin = transform.TransformPoint(near);
            return new Ray(origin, transform.TransformPoint(far) - origin);
        }

        // A frame's render step: for each enabled camera by depth, OnPreCull, OnPreRender and OnPostRender of its behaviours.
        internal static void RenderAll()
        {
            var cameras = new System.Collections.Generic.List<Camera>();
            foreach (Camera c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled) cameras.Add(c);
            cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (Camera c in cameras)
            {
                current = c;
                foreach (string message in new[] { "OnPreCull", "OnPreRender", "OnPostRender" })
                    foreach (MonoBehaviour b in c.GetComponents<MonoBehaviour>())
                        if (c && b.isActiveAndEnabled) Messages.Send(b, message);
            }
            current = null;
        }
    }
}
