// Part of the stand-in for the Vuforia AR camera SDK. The camera image is a texture the host sets
// (SetVideoBackground), with the size of the image inside it.
using UnityEngine;

namespace Vuforia
{
    public class VuforiaRenderer
    {
        public struct Vec2I
        {
            public int x;
            public int y;

            public Vec2I(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        public struct VideoTextureInfo
        {
            public Vec2I textureSize;
            public Vec2I imageSize;
        }

        static VuforiaRenderer instance;

        VideoTextureInfo info;

        public static VuforiaRenderer Instance { get { return instance ?? (instance = new VuforiaRenderer()); } }

        public Texture VideoBackgroundTexture { get; private set; }

        internal int Version { get; private set; }

        // Host side: the camera frame texture and the size of the camera image in it.
        public void SetVideoBackground(Texture texture, int imageWidth, int imageHeight)
        {
            VideoBackgroundTexture = texture;
            info.textureSize = new Vec2I(texture.width, texture.height);
            info.imageSize = new Vec2I(imageWidth, imageHeight);
            Version++;
        }

        public bool IsVideoBackgroundInfoAvailable()
        {
            return VideoBackgroundTexture != null && CameraDevice.Instance.IsActive();
        }

        public VideoTextureInfo GetVideoTextureInfo()
        {
            return info;
        }
    }
}
