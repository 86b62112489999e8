using Lorsavo.LorveVio.Core;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ScreenSpaceZooming
{
    /// <summary>
    /// Zooms into the screen image: Scale 1 and Center (0, 0) show the whole screen; Scale 2 shows
    /// half of it in each direction around Center, an offset from the middle of the screen in screen
    /// units. ZoomRect is the shown part in screen units (0 to 1). Changes are animated over time.
    /// </summary>
    public class ScreenSpaceZoom : Module
    {
        private float scale = 1f;

        private Vector2 center = Vector2.zero;

        private float fromScale;

        private float toScale = 1f;

        private Vector2 fromCenter;

        private Vector2 toCenter;

        private float animationStartTime;

        private float animationTime;

        private bool isAnimating;

        public float Scale
        {
            get { return scale; }
        }

        public Vector2 Center
        {
            get { return center; }
        }

        public Rect ZoomRect
        {
            get
            {
                float size = 1f / scale;
                return new Rect(0.5f + center.x - size * 0.5f, 0.5f + center.y - size * 0.5f, size, size);
            }
        }

        public void AnimateTo(float time, float scale, Vector2 center)
        {
            fromScale = this.scale;
            fromCenter = this.center;
            toScale = scale;
            toCenter = center;
            animationStartTime = Time.time;
            animationTime = time;
            isAnimating = true;
            UpdateAnimation();
        }

        public void ResetAnimated(float time)
        {
            AnimateTo(time, 1f, Vector2.zero);
        }

        private void Update()
        {
            if (isAnimating)
            {
                UpdateAnimation();
            }
        }

        private void UpdateAnimation()
        {
            float t = animationTime > 0f ? Mathf.Clamp01((Time.time - animationStartTime) / animationTime) : 1f;
            scale = Mathf.Lerp(fromScale, toScale, t);
            center = Vector2.Lerp(fromCenter, toCenter, t);
            isAnimating = t < 1f;
        }
    }
}
