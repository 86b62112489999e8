// Part of the stand-in for the Unity engine: the vertices and triangles a graphic's mesh is built of.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        public void AddVert(UIVertex v) { vertices.Add(v); }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        // One vertex a triangle corner, as Unity hands the stream out.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in indices) stream.Add(vertices[index]);
        }
    }
}
