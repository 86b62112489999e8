// Part of the stand-in for the Unity engine. Nothing is drawn: the vertices and texture coordinates of the
// last Begin/End block are kept so they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GL
    {
        public const int QUADS = 7;

        static Vector2 texCoord;

        public static readonly List<Vector3> Vertices = new List<Vector3>();
        public static readonly List<Vector2> TexCoords = new List<Vector2>();

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }

        public static void Begin(int mode)
        {
            Vertices.Clear();
            TexCoords.Clear();
        }

        public static void TexCoord2(float x, float y) { texCoord = new Vector2(x, y); }

        public static void Vertex3(float x, float y, float z)
        {
            Vertices.Add(new Vector3(x, y, z));
            TexCoords.Add(texCoord);
        }

        public static void End() { }
    }
}
