/*
 * Runs the path spawners on the test host's fixed frame clock and checks where their items are,
 * how they are tinted and scaled, and that they are reused rather than piling up. Each follower
 * test configures an inactive GameObject, activates it, steps frames and inspects the direct
 * children named SpawningPathItem. The FixValues test calls the repair method directly, and the
 * last test checks SpawningPathItem's tinting and material cleanup on its own.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Experience;
using Lorsavo.LorveVio.Experience.Curves;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Spawners
{
    public class SpawningPathTests
    {
        /// <summary>
        /// Enumerating a Transform yields only its direct children, in hierarchy order, which the
        /// callers take to be spawn order.
        /// </summary>
        static List<GameObject> Items(Transform root)
        {
            var items = new List<GameObject>();
            foreach (Transform child in root)
                if (child.name == "SpawningPathItem") items.Add(child.gameObject);
            return items;
        }

        // Every 1 s an item runs the 10 m path at 2 m/s, turning from white to red and growing to twice its size.
        static void Configure(Object follower)
        {
            Host.SetSerializedFields(follower,
                "spawnInterval", 1f,
                "colorTimeLine", new[] { new SpawningPathFollower.ColorChangeItem { time = 0f, color = Color.white }, new SpawningPathFollower.ColorChangeItem { time = 1f, color = Color.red } },
                "speedTimeLine", new[] { new SpawningPathFollower.SpeedChangeItem { time = 0f, speed = 2f }, new SpawningPathFollower.SpeedChangeItem { time = 1f, speed = 2f } },
                "scaleTimeLine", new[] { new SpawningPathFollower.ScaleChangeItem { time = 0f }, new SpawningPathFollower.ScaleChangeItem { time = 1f, scale = 2 * Vector3.one } });
        }

        /// <summary>
        /// Expects FrameStep 0.1, so 25 steps are 2.5 s: three items have spawned, and the oldest
        /// has gone 2.5 × 2 = 5 m, half of the 10 m path.
        /// </summary>
        static void CheckRun(Transform root)
        {
            Host.Step(25);
            var items = Items(root);
            Assert.Equal(3, items.Count);
            var first = items[0];
            Assert.InRange(first.transform.localPosition.x, 4.5f, 5.5f);
            Assert.Equal(0f, first.transform.localPosition.y, 3);
            // Scale grows linearly from 1 to 2, so scale minus 1 is the fraction of the path
            // covered, about 0.5 here; going from white to red keeps red at 1 and lowers green to
            // 1 − progress.
            float progress = first.transform.localScale.x - 1f;
            Assert.InRange(progress, 0.4f, 0.6f);
            var color = first.GetComponent<Renderer>().material.color;
            Assert.Equal(1f, color.r, 3);
            Assert.Equal(1f - progress, color.g, 2);
            Assert.True(items[1].transform.localPosition.x < first.transform.localPosition.x);

            // The remaining 5 m at 2 m/s take 2.5 s, about 25 frames, before the item is
            // deactivated; the 40 and 60 frame caps end the loops if it never is.
            int frames = 0;
            while (first.activeSelf && frames < 40) { Host.Step(); frames++; }
            Assert.InRange(frames, 20, 30);
            while (!first.activeSelf && frames < 60) { Host.Step(); frames++; }
            // Reactivation near the start of the path and a bounded child count show the finished
            // item is respawned instead of new ones being added each interval.
            Assert.True(first.activeSelf);
            Assert.InRange(first.transform.localPosition.x, 0f, 2.5f);
            Assert.True(Items(root).Count <= 6);
        }

        [Fact]
        public void SpawningPathFollowerSpawnsMovesTintsScalesAndRecyclesItems()
        {
            Host.Reset();
            Host.FrameStep = 0.1f;
            // The component is added while the GameObject is inactive, so its fields and points
            // are all set before activation starts it.
            var go = new GameObject("path");
            go.SetActive(false);
            var follower = go.AddComponent<SpawningPathFollower>();
            Configure(follower);
            follower.listPoints = new[] { Vector3.zero, new Vector3(5, 0, 0), new Vector3(10, 0, 0) };
            go.SetActive(true);
            CheckRun(go.transform);
        }

        [Fact]
        public void SpawningPathFollower2RunsItsItemsAlongTheCurve()
        {
            Host.Reset();
            Host.FrameStep = 0.1f;
            var go = new GameObject("curve path");
            go.SetActive(false);
            var follower = go.AddComponent<SpawningPathFollower2>();
            // Items are copies of an original whose material they tint from white to red along the way.
            var original = new GameObject("original");
            original.SetActive(false);
            original.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            original.AddComponent<SpawningPathItem>();
            Host.MakePrefabAsset(original);
            Host.SetSerializedFields(follower, "spawnInterval", 1f, "spawnOriginal", original, "colorTimeLine", new[]
            {
                new SpawningPathFollower2.ColorChangeItem { time = 0f, color = Color.white }, new SpawningPathFollower2.ColorChangeItem { time = 1f, color = Color.red }
            }, "controlPoints", new[]
            {
                new BasicControlPoint { Current = new CurvePoint { Position = Vector3.zero } },
                new BasicControlPoint { Current = new CurvePoint { Position = new Vector3(10, 0, 0) } }
            });
            go.SetActive(true);

            // 50 steps of 0.1 s are 5 s. The wide x range and green below 0.9 only check that the
            // first item is partway along and its tint has begun; the scale stays at one because
            // no scale timeline is set.
            Host.Step(50);
            var first = Items(go.transform)[0];
            var second = Items(go.transform)[1];
            Assert.InRange(first.transform.localPosition.x, 3f, 9f);
            Assert.True(second.transform.localPosition.x < first.transform.localPosition.x);
            Assert.Equal(0f, first.transform.localPosition.y, 3);
            Assert.Equal(Vector3.one, first.transform.localScale);
            Assert.InRange(first.GetComponent<Renderer>().material.color.g, 0f, 0.9f);
            int frames = 0;
            while (first.activeSelf && frames < 60) { Host.Step(); frames++; }
            Assert.False(first.activeSelf);
        }

        [Fact]
        public void FixValuesRepairsTheTimeLinesAndInterval()
        {
            Host.Reset();
            var follower = new GameObject("path").AddComponent<SpawningPathFollower>();
            follower.spawnInterval = 0f;
            follower.colorTimeLine = new[] { new SpawningPathFollower.ColorChangeItem { time = 0.2f }, new SpawningPathFollower.ColorChangeItem { time = 0.9f }, new SpawningPathFollower.ColorChangeItem { time = 0.5f } };
            follower.speedTimeLine = new SpawningPathFollower.SpeedChangeItem[0];
            // After a repair FixValues returns true. A zero interval becomes 0.001, the colour
            // timeline's first time is forced to 0 and its last to 1 without sorting the middle
            // entry, and an empty speed timeline gets two entries ending at 1. A second call finds
            // nothing to change and returns false.
            Assert.True(follower.FixValues());
            Assert.Equal(0.001f, follower.spawnInterval);
            Assert.Equal(new[] { 0f, 0.9f, 1f }, System.Array.ConvertAll(follower.colorTimeLine, c => c.time));
            Assert.Equal(2, follower.speedTimeLine.Length);
            Assert.Equal(1f, follower.speedTimeLine[1].time);
            Assert.False(follower.FixValues());
        }

        [Fact]
        public void SpawningPathItemTintsFromTheFirstSeenColorsAndFreesItsMaterials()
        {
            Host.Reset();
            var go = new GameObject("item");
            var child = new GameObject("part");
            child.transform.SetParent(go.transform);
            var shared = new Material(Shader.Find("Standard")) { color = new Color(1f, 0.2f, 0.4f, 1f) };
            child.AddComponent<MeshRenderer>().sharedMaterial = shared;
            var item = go.AddComponent<SpawningPathItem>();

            // Tinting multiplies the first seen colour component-wise: (1, 0.2, 0.4) × (0.5, 1, 1)
            // = (0.5, 0.2, 0.4). Repeating the call gives the same result rather than 0.25, and
            // the shared material keeps its own colour.
            item.SetColor(new Color(0.5f, 1f, 1f, 1f));
            item.SetColor(new Color(0.5f, 1f, 1f, 1f));
            var instance = child.GetComponent<Renderer>().sharedMaterial;
            Assert.Equal(new Color(0.5f, 0.2f, 0.4f, 1f), instance.color);
            Assert.Equal(new Color(1f, 0.2f, 0.4f, 1f), shared.color);

            Object.Destroy(go);
            // Unity destroys objects at the end of a frame, so frames are stepped first; the
            // destroyed instance then compares equal to null through Unity's overloaded ==, while
            // the shared material survives.
            Host.Step(2);
            Assert.True(instance == null);
            Assert.False(shared == null);
        }
    }
}
