/*
 * Opens the system and profiler windows in the running app. The system window's toggle activates
 * and deactivates the touch debugger overlay, and its garbage collection and asset unloading run
 * for a step. The profiler then shows frame rate, heap use, texture use and mesh use with their
 * counts. Its mesh figures update only after a delay.
 */
using Lorsavo.LorveVio.Core.InputController;
using Lorsavo.LorveVio.Experience.Settings;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.SettingsWindows
{
    public class SystemWindowTests : SettingsWindowTest
    {
        // Job 55: the system window's toggle turns the touch-debug overlay off and on; its garbage
        // collection and asset unloading run; the profiler shows frame rate, memory and counts.
        [Fact]
        public void SystemWindowSwitchesTheTouchOverlayAndProfilerShowsFramesMemoryTexturesAndMeshes()
        {
            Start("apps/two-scenes.xml");
            var overlay = new GameObject("TouchDebuggerOutput").AddComponent<TouchDebuggerOutput>();
            var system = Window<SystemWindow>("SystemWindow");
            var toggle = Get<Toggle>(system, "touchDebugToggler");
            // As the scene wires the toggle.
            toggle.onValueChanged.AddListener(isOn => system.HandleTouchDebugOutputChanged());

            system.OpenWindow();
            // The toggle opens as on, in step with the active overlay.
            Assert.True(toggle.isOn);
            toggle.isOn = false;
            Assert.False(overlay.gameObject.activeSelf);
            toggle.isOn = true;
            Assert.True(overlay.gameObject.activeSelf);
            system.StartGarbageCollector();
            system.StartUnloadUnusedAssets();
            Host.Step();

            var profiler = Window<ProfilerWindow>("ProfilerWindow");
            // A new 256 by 256 texture makes the texture figure start with 0.2, and its count is
            // compared with all textures the engine holds after a step.
            new Texture2D(256, 256);
            profiler.OpenWindow();
            Host.Step();
            int textures = Resources.FindObjectsOfTypeAll<Texture>().Length;
            Assert.Equal("60", Get<Text>(profiler, "framesPerSecond").text);
            Assert.Matches(@"^\d+(\.\d+)? / \d+(\.\d+)?$", Get<Text>(profiler, "heapMemoryUsage").text);
            Assert.Matches(@"^0\.2\d* \(Count: " + textures + @"\)$", Get<Text>(profiler, "textureUsage").text);
            Assert.Equal("0 (Count: 0)", Get<Text>(profiler, "meshUsage").text);
            // Mesh figures are not refreshed every step: the new mesh is still uncounted after 170
            // steps and counted after 190.
            new Mesh();
            Host.Step(170);
            Assert.Equal("0 (Count: 0)", Get<Text>(profiler, "meshUsage").text);
            Host.Step(20);
            Assert.Equal("0 (Count: 1)", Get<Text>(profiler, "meshUsage").text);
        }
    }
}
