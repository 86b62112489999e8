// Part of the stand-in for the Unity engine. The line's points and widths as data.
namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public void SetPositions(Vector3[] points)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++) positions[i] = points[i];
        }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }
}
