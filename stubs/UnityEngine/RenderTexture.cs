// Part of the stand-in for the Unity engine. A render target without pixels; temporary ones are pooled as Unity does.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> pool = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        // The target of the last Graphics.Blit (or set by the caller).
        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            foreach (RenderTexture t in pool)
            {
                if (t == null || t.width != width || t.height != height || t.depth != depthBuffer || t.format != format) continue;
                pool.Remove(t);
                return t;
            }
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !pool.Contains(temp)) pool.Add(temp);
        }

        public void DiscardContents() { }
    }
}
