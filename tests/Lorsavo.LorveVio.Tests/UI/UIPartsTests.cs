/*
 * Tests four UI parts on bare game objects: a progress slider that reports pointer drags as began,
 * updated and ended events and holds off programmatic progress until a frame after release; a
 * fitter that copies a listened rect's size only while enabled; a circle drawn as a triangle fan;
 * and a sprite animation that cycles sprites at its frame rate. Serialized fields are set while an
 * object is inactive, so each component wakes up already configured. Host.Step advances frames
 * where behaviour depends on time.
 */
using System.Collections.Generic;
using System.Reflection;
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Experience.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.UI
{
    public class UIPartsTests : EngineTest
    {
        static PointerEventData Pointer(float x)
        {
            // Only x varies; y = 10 is the slider's vertical centre.
            return new PointerEventData(null) { position = new Vector2(x, 10f) };
        }

        [Fact]
        public void TheSliderReportsItsDragAndIgnoresProgressUntilTheFrameAfterRelease()
        {
            var go = new GameObject("Slider", typeof(RectTransform));
            // With its centre at x = 100 and a width of 200, the slider spans x 0 to 200, so a
            // pointer at 50 maps to 0.25 and one at 150 to 0.75.
            go.transform.position = new Vector3(100f, 10f, 0f);
            ((RectTransform)go.transform).sizeDelta = new Vector2(200f, 20f);
            var slider = go.AddComponent<ProgressSlider>();
            var events = new List<string>();
            slider.SliderChangedEvent += (sender, e) => events.Add(e.State + " " + e.Value);

            slider.SetProgress(0.5f);
            slider.OnPointerDown(Pointer(50f));
            // Progress set during a drag is ignored; the drag decides the value.
            slider.SetProgress(0.9f);
            slider.OnDrag(Pointer(150f));
            slider.OnPointerUp(Pointer(150f));
            // This call comes right after release and is still ignored, leaving the value at 0.75
            // until the next frame.
            slider.SetProgress(0.1f);
            Assert.Equal(0.75f, slider.value);
            Host.Step();
            slider.SetProgress(0.1f);

            Assert.Equal(0.1f, slider.value);
            Assert.Equal(new[] { "Began 0.25", "Updated 0.75", "Ended 0.75" }, events);
        }

        [Fact]
        public void TheFitterTakesTheSizeOfItsListenedRect()
        {
            var listener = new GameObject("Listener", typeof(RectTransform)).AddComponent<UIBehaviourListener>();
            listener.RectTransform.sizeDelta = new Vector2(50f, 60f);
            var go = new GameObject("Fitter", typeof(RectTransform));
            go.SetActive(false);
            var fitter = go.AddComponent<RectTransformFitter>();
            // The target is injected before activation, so the fitter copies the listener's size
            // as soon as it is enabled.
            Host.SetSerializedFields(fitter, "targetBehaviour", listener);
            go.SetActive(true);
            var rect = (RectTransform)go.transform;
            Assert.Equal(new Vector2(50f, 60f), rect.sizeDelta);

            listener.RectTransform.sizeDelta = new Vector2(70f, 20f);
            Assert.Equal(new Vector2(70f, 20f), rect.sizeDelta);

            // Once the fitter is disabled, later size changes of the listener no longer reach it.
            go.SetActive(false);
            listener.RectTransform.sizeDelta = new Vector2(10f, 10f);
            Assert.Equal(new Vector2(70f, 20f), rect.sizeDelta);
        }

        [Fact]
        public void TheCircleIsAFanOfTrianglesOverItsRect()
        {
            var circle = new GameObject("Circle", typeof(RectTransform)).AddComponent<UICircle>();
            ((RectTransform)circle.transform).sizeDelta = new Vector2(100f, 50f);
            circle.sections = 4;
            circle.color = Color.red;
            var mesh = new VertexHelper();
            var stream = new List<UIVertex>();

            // OnPopulateMesh is non-public, so it is invoked through reflection to fill the vertex
            // helper directly.
            typeof(UICircle).GetMethod("OnPopulateMesh", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(circle, new object[] { mesh });
            mesh.GetUIVertexStream(stream);

            // Four sections make four triangles of three vertices each: 4 * 3 = 12.
            Assert.Equal(12, stream.Count);
            // On a 100 x 50 rect the rim points lie at radius 50 across and 25 up or down, and
            // each triangle closes at the centre (vertex 2).
            Assert.Equal(new Vector3(50f, 0f, 0f), stream[0].position);
            // Unity's Vector3 == compares approximately, which allows for the rounding in sine and
            // cosine; Assert.Equal would need the values to match exactly.
            Assert.True(new Vector3(0f, 25f, 0f) == stream[1].position);
            Assert.Equal(Vector3.zero, stream[2].position);
            Assert.True(new Vector3(0f, -25f, 0f) == stream[9].position);
            Assert.Equal((Color32)Color.red, stream[5].color);
        }

        [Fact]
        public void TheAnimationShowsItsSpritesInTurnAtItsFrameRate()
        {
            var go = new GameObject("Animation");
            go.SetActive(false);
            var animation = go.AddComponent<UIImageAnimation>();
            var sprites = new Sprite[3];
            for (int i = 0; i < 3; i++)
            {
                // The sprites are 10, 20 and 30 wide and 10 high, so a native size reveals which
                // one is shown.
                sprites[i] = Sprite.Create(new Texture2D(10 * (i + 1), 10), new Rect(0f, 0f, 10f * (i + 1), 10f), Vector2.zero);
            }
            animation.sprites = sprites;
            animation.fps = 10f;
            animation.setNativeSize = true;
            go.SetActive(true);
            var image = go.GetComponent<Image>();
            var shown = new List<int>();

            for (int frame = 0; frame < 24; frame++)
            {
                Host.Step();
                shown.Add(System.Array.IndexOf(sprites, image.sprite));
            }

            // Each sprite stays up for several frames before the next one appears, and the
            // sequence wraps back to sprite 0, as shown[18] checks.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1, 2 }, shown.GetRange(0, 12));
            Assert.Equal(0, shown[18]);
            // After 24 frames sprite 1 is showing, and setNativeSize has resized the image to its
            // 20 x 10.
            Assert.Equal(new Vector2(20f, 10f), image.rectTransform.sizeDelta);
        }
    }
}
