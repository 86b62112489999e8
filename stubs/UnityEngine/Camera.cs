// Part of the stand-in for the Unity engine. Nothing is drawn, but Render() raises the script callbacks in Unity's
// order (OnPreCull, OnWillRenderObject on renderers in the culling mask, OnPreRender, OnRenderObject, OnPostRender)
// with Camera.current set; the host's frame renders every enabled camera after LateUpdate.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        float? aspectValue;
        Matrix4x4? projection;
        bool rendering;

        public static Camera current { get; private set; }

        public static Camera main
        {
            get
            {
                foreach (Object o in Host.FindObjects(typeof(Camera), false))
                {
                    var c = (Camera)o;
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }

        public float aspect
        {
            get
            {
                if (aspectValue.HasValue) return aspectValue.Value;
                if (targetTexture != null) return (float)targetTexture.width / targetTexture.height;
                return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
            }
            set { aspectValue = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get { return projection ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
            set { projection = value; }
        }
        public void ResetProjectionMatrix() { projection = null; }

        // Copies the other camera's settings, transform and layer.
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture;
            aspectValue = other.aspectValue;
            projection = other.projection;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            transform.localScale = other.transform.localScale;
            gameObject.layer = other.gameObject.layer;
        }

        public Shader replacementShader { get; private set; }

        /// <summary>
        /// The tag is ignored and the shader is only stored, while Unity uses the tag to choose
        /// which subshader replaces each object's shader.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag) { replacementShader = shader; }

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

        public void Render()
        {
            if (rendering) { Debug.LogError("Recursive rendering is not supported in SRP (are you calling Camera.Render from within a render pipeline?)."); return; }
            rendering = true;
            Camera previous = current;
            current = this;
            try
            {
                SendTo(gameObject, "OnPreCull");
                foreach (Object o in Host.FindObjects(typeof(Renderer), false))
                {
                    var r = (Renderer)o;
                    // Sent to every enabled renderer whose layer is in the culling mask, with no
                    // visibility test; Unity sends OnWillRenderObject only when the object is
                    // visible to the camera.
                    if (r.enabled && (cullingMask & (1 << r.gameObject.layer)) != 0) SendTo(r.gameObject, "OnWillRenderObject");
                }
                SendTo(gameObject, "OnPreRender");
                foreach (Object o in Host.FindObjects(typeof(MonoBehaviour), false))
                    if (((MonoBehaviour)o).isActiveAndEnabled) Messages.Send(o, "OnRenderObject");
                SendTo(gameObject, "OnPostRender");
            }
            finally
            {
                current = previous;
                rendering = false;
            }
        }

        internal static void RenderAll()
        {
            var cameras = new List<Camera>();
            foreach (Object o in Host.FindObjects(typeof(Camera), false))
                if (((Camera)o).isActiveAndEnabled) cameras.Add((Camera)o);
            cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (Camera c in cameras) if (c.isActiveAndEnabled) c.Render();
        }

        static void SendTo(GameObject go, string message)
        {
            foreach (Component c in go.components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b != null && b.isActiveAndEnabled) Messages.Send(b, message);
            }
        }
    }
}
