using Lorsavo.LorveVio.Experience.Tracker;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Tracker
{
    public class TargetManagerTests : TrackerFixture
    {
        static T Add<T>(string name, string field, object value) where T : Component
        {
            var gameObject = new GameObject(name);
            gameObject.SetActive(false);
            var component = gameObject.AddComponent<T>();
            SetField(component, field, value);
            gameObject.SetActive(true);
            return component;
        }

        // Job 51 with the lost timeout and its veto: the found target's behaviours are active, the lost screen
        // fades in once the target is inactive and out when it is found again.
        [Fact]
        public void TargetManagerActivatesFoundTargetUntilLostTimeout()
        {
            var manager = Add<TargetManager>("targets", "targetLostTimeout", 0.5f);
            var box = Add<TargetBehaviour>("box content", "targetName", "Box");
            var lid = Add<TargetBehaviour>("lid content", "targetName", "Lid");
            var overlay = new GameObject("overlay").AddComponent<CanvasGroup>();
            Add<TargetLostScreen>("lost screen", "targetLostScreen", overlay);
            Assert.False(box.gameObject.activeSelf);
            Assert.False(overlay.gameObject.activeSelf);

            bool isLostAllowed = false;
            manager.TargetObserverEvent += (s, e) => e.IsTargetLostAllowed = isLostAllowed;
            StartFakeTracker();
            Assert.True(box.gameObject.activeSelf);
            Assert.False(lid.gameObject.activeSelf);

            meta.Deinitialize();
            Host.Step(20);
            Assert.True(box.gameObject.activeSelf);
            Host.Step(20);
            Assert.False(box.gameObject.activeSelf);
            Assert.True(manager.IsTargetActive);

            isLostAllowed = true;
            Host.Step(20);
            Assert.False(manager.IsTargetActive);
            Assert.True(overlay.gameObject.activeSelf);
            Assert.Equal(1f, overlay.alpha);

            meta.Initialize(null);
            Host.Step(20);
            Assert.True(manager.IsTargetActive);
            Assert.True(box.gameObject.activeSelf);
            Assert.Equal(0f, overlay.alpha);
            Assert.False(overlay.gameObject.activeSelf);
        }
    }
}
