/*
 * Tests for how Unity layer numbers are handed out and shared: providers that acquire and release
 * raw layers, a singleton manager that counts users per named layer, and a component that renders
 * named layers into a texture. DynamicUnityLayerManager.Instance persists between tests, so each
 * test that takes layers from it releases them all before it ends.
 */
using System.Collections.Generic;
using DynamicUnityLayers;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.MLLayerStack;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.MLC;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Rendering
{
    /// <summary>
    /// Records, for each camera that renders this object, its name, culling mask, target texture
    /// name or "screen", and field of view.
    /// </summary>
    public class RenderProbe : MonoBehaviour
    {
        public readonly List<string> Cameras = new List<string>();

        void OnWillRenderObject()
        {
            var camera = Camera.current;
            Cameras.Add(camera.name + " " + camera.cullingMask + " " + (camera.targetTexture == null ? "screen" : camera.targetTexture.name) + " " + camera.fieldOfView);
        }
    }

    public class DynamicLayerTests
    {
        // The manager picks its provider once, on first use: without a registered layer stack, the standard one.
        public DynamicLayerTests()
        {
            // xUnit builds a new instance for each test, so this runs before every one.
            IoCContainer.Initialize(c => { });
        }

        [Fact]
        public void WithTheLayerStackRegisteredLayersComeFromTheStack()
        {
            // This class is no EngineTest, so tests that need a fresh engine reset it themselves.
            Host.Reset();
            var provider = UnityProvider.Create(new GameObject("provider").AddComponent<MonoBehaviour>());
            IoCContainer.Initialize(c => c.Register(new LayerStackManager(new MLLayerStack(provider), null)));
            var ml20 = DynamicLayerProviderFactory.CreateProvider();
            Assert.IsType<ML20DynamicLayerProvider>(ml20);
            int first = ml20.AcquireUnityLayer();
            int second = ml20.AcquireUnityLayer();
            Assert.NotEqual(first, second);
            ml20.ReleaseUnityLayer(first);
            // A released layer is handed out again on the next acquire.
            Assert.Equal(first, ml20.AcquireUnityLayer());
            IoCContainer.Initialize(c => { });
            Assert.IsType<StandardDynamicLayerProvider>(DynamicLayerProviderFactory.CreateProvider());
        }

        [Fact]
        public void DynamicUnityLayerManagerSharesCountedLayersAndTakesThemBack()
        {
            var manager = DynamicUnityLayerManager.Instance;
            var hud = manager.GetLayer("hud");
            var map = manager.GetLayer("map");
            // Named layers start at 20; map's mask is the single bit 1 << 21 = 2097152.
            Assert.Equal(20, hud.Layer);
            Assert.Equal(21, map.Layer);
            Assert.Equal(1 << 21, map.CullMask);
            // Asking again for a name returns the same object and adds a user, so hud now has two.
            Assert.Same(hud, manager.GetLayer("hud"));

            hud.Release();
            // One release left one user; this request brings it back to two, and the next two
            // releases free layer 20.
            Assert.Same(hud, manager.GetLayer("hud"));
            hud.Release();
            hud.Release();
            var radar = manager.GetLayer("radar");
            // Radar takes the freed 20, so a new hud object gets 22, the next free number.
            Assert.Equal(20, radar.Layer);
            // Three requests for the new hud (here, next line and hud2) are matched by three
            // releases; radar and map are then freed too, leaving the singleton empty.
            Assert.NotSame(hud, manager.GetLayer("hud"));
            Assert.Equal(22, manager.GetLayer("hud").Layer);
            var hud2 = manager.GetLayer("hud");
            for (int i = 0; i < 3; i++) hud2.Release();
            radar.Release();
            map.Release();
        }

        [Fact]
        public void StandardProviderHandsOutTheLowestFreeLayerUpToThirty()
        {
            var provider = new StandardDynamicLayerProvider();
            // Layers 20 to 30 inclusive are eleven acquires; the twelfth finds none and returns
            // -1.
            for (int layer = 20; layer <= 30; layer++) Assert.Equal(layer, provider.AcquireUnityLayer());
            Assert.Equal(-1, provider.AcquireUnityLayer());
            provider.ReleaseUnityLayer(23);
            // The lowest free layer is returned, so the freed 23 comes back.
            Assert.Equal(23, provider.AcquireUnityLayer());
        }

        [Fact]
        public void PreRenderLayerToTextureRendersItsLayersThroughAHiddenCamera()
        {
            Host.Reset();
            var main = new GameObject("Main Camera", typeof(Camera));
            main.tag = "MainCamera";
            main.transform.position = new Vector3(1, 2, 3);
            main.GetComponent<Camera>().fieldOfView = 40f;
            var target = new RenderTexture(32, 32, 16) { name = "target" };

            var go = new GameObject("screen");
            go.SetActive(false);
            var pre = go.AddComponent<PreRenderLayerToTexture>();
            // Set before activation, when the component takes its named layers hud (20) and map
            // (21).
            Host.SetSerializedFields(pre, "renderTexture", target, "dynamicLayerNames", new[] { "hud", "map" });
            go.SetActive(true);

            var hudObject = new GameObject("hud object");
            // Putting the object on hud's layer takes one more user of that layer.
            hudObject.layer = DynamicUnityLayerManager.Instance.GetLayer("hud").Layer;
            hudObject.AddComponent<MeshRenderer>();
            var probe = hudObject.AddComponent<RenderProbe>();
            Host.Step();

            Assert.Equal(2, probe.Cameras.Count);
            // The main camera sees everything (mask -1) and draws to the screen.
            Assert.Contains("Main Camera -1 screen 40", probe.Cameras);
            // The extra camera sees only layers 20 and 21, mask 1048576 | 2097152 = 3145728, draws
            // into the target and copies the main camera's field of view of 40.
            Assert.Contains("DynamicLayerCamera_hud_map_ " + ((1 << 20) | (1 << 21)) + " target 40", probe.Cameras);
            // Neither a name lookup nor FindObjectsOfType returns the extra camera; only the main
            // camera is found.
            var hidden = GameObject.Find("DynamicLayerCamera_hud_map_");
            Assert.Null(hidden);
            var camera = Object.FindObjectsOfType<Camera>();
            Assert.Single(camera);

            go.SetActive(false);
            // One release per GetLayer call made in this test, three for map and two for hud, so
            // the singleton ends with no users.
            Assert.Same(DynamicUnityLayerManager.Instance.GetLayer("map"), DynamicUnityLayerManager.Instance.GetLayer("map"));
            Assert.Equal(21, DynamicUnityLayerManager.Instance.GetLayer("map").Layer);
            for (int i = 0; i < 3; i++) DynamicUnityLayerManager.Instance.GetLayer("map").Release();
            var hud = DynamicUnityLayerManager.Instance.GetLayer("hud");
            hud.Release();
            hud.Release();
        }
    }
}
