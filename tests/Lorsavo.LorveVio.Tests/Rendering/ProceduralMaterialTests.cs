/*
 * Tests for the procedural ocean and sea-floor materials, driving components through their
 * serialized and private fields and checking the values they push into their materials. The ocean
 * test reads shader parameters right after activation and matrices after stepping, the sea-floor
 * test checks the generated noise texture pixel by pixel, and the UVW test traces points of the
 * unit cube through the box transform.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Rendering
{
    public class ProceduralMaterialTests
    {
        /// <summary>
        /// Sets a field by name through reflection; the name must be declared on the runtime type,
        /// otherwise GetField yields null and SetValue throws.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        /// <summary>
        /// Passes when the two points lie within 1e-4 of each other.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void OceanDisplacementMapPushesItsWavesAndDrawsItsPassesEachFrame()
        {
            Host.Reset();
            var map = new RenderTexture(64, 32, 0, RenderTextureFormat.ARGBHalf);
            var go = new GameObject("ocean");
            go.SetActive(false);
            var ocean = go.AddComponent<OceanDisplacementMap>();
            var patch = go.AddComponent<UVWToWorldXYZTransform>();
            var ship = new GameObject("ship").AddComponent<UVWToWorldXYZTransform>();
            ship.transform.position = new Vector3(3, 0, 1);
            // The wave settings are objects reached through the private wave1 and wave2 fields and
            // changed in place.
            Set(Get(ocean, "wave1"), "direction", 90f);
            Set(Get(ocean, "wave1"), "length", 2f);
            Set(Get(ocean, "wave1"), "amplitude", 0.5f);
            Set(Get(ocean, "wave2"), "length", 0f);
            Host.SetSerializedFields(ocean, "displacementMap", map, "worldPatchPosition", patch, "shipPosition", ship, "wavePower", 3f, "uvScale", new Vector2(2, 4));
            go.SetActive(true);

            // Exactly one material with this shader exists once the component is active, and its
            // values are already set before any step.
            var material = UnityEngine.Object.FindObjectsOfType<Material>().Single(m => m.shader.name == "Hidden/OceanDisplacement");
            // xy is the direction times the wave number 2π/length: at 90° and length 2 that is (0,
            // π); z carries the amplitude 0.5.
            var wave = material.GetVector("_Wave1DirAmpPhase");
            Assert.Equal(0f, wave.x, 4);
            Assert.Equal(Mathf.PI, wave.y, 4);
            Assert.Equal(new Vector2(0.5f, 0.2f), new Vector2(wave.z, wave.w));
            // Wave2's zero length comes out as 2π/0.001, so the length is taken as 0.001 rather
            // than dividing by zero.
            Assert.Equal(2f * Mathf.PI / 0.001f, material.GetVector("_Wave2DirAmpPhase").x, 0);
            Assert.Equal(3f, material.GetFloat("_WavePower"));
            Assert.Equal(new Vector4(2, 4, 0, 0), material.GetVector("_UvScale"));

            RenderTexture.active = null;
            // One frame renders into the displacement map and leaves it as the active render
            // texture.
            Host.Step();
            Assert.Same(map, RenderTexture.active);
            Host.Step();
            // The matrices are the patch's UV-to-world and the ship's world-to-UV, neither of them
            // the identity.
            Assert.Equal(patch.UV2World, material.GetMatrix("_UV2World"));
            Assert.NotEqual(Matrix4x4.identity, patch.UV2World);
            Assert.Equal(ship.World2UV, material.GetMatrix("_World2UV"));
            Assert.NotEqual(Matrix4x4.identity, ship.World2UV);
        }

        [Fact]
        public void SeaFloorMapGeneratorBuildsTheNoiseMapAndScrollsIt()
        {
            Host.Reset();
            // Each frame advances time by 0.5 s, so the two steps below add up to one second.
            Host.FrameStep = 0.5f;
            var floor = new GameObject("floor");
            var renderer = floor.AddComponent<MeshRenderer>();
            var material = new Material(Shader.Find("Custom/SeaFloor"));
            material.SetTexture("_DisplacementMap", null);
            material.SetVector("_UVOffset", Vector4.zero);
            renderer.sharedMaterial = material;
            var go = new GameObject("generator");
            go.SetActive(false);
            var generator = go.AddComponent<SeaFloorMapGenerator>();
            // Set while inactive, so the generator starts with an 8 by 4 map, scale (3, 2) and
            // speed (0.1, 0.2).
            Host.SetSerializedFields(generator, "meshRenderers", new[] { renderer }, "length", 8, "height", 4, "scale", new Vector2(3, 2), "speed", new Vector2(0.1f, 0.2f));
            go.SetActive(true);
            Host.Step(2);

            var instance = renderer.sharedMaterial;
            // The renderer gets its own copy of the material; the original is left as it was.
            Assert.NotSame(material, instance);
            var texture = (Texture2D)instance.GetTexture("_DisplacementMap");
            Assert.Equal("GeneratedDisplacementMap", texture.name);
            Assert.Equal(TextureFormat.RGBAHalf, texture.format);
            Assert.Equal(8, texture.width);
            var pixels = texture.GetPixels();
            // Red is Perlin noise at x/length·scale.x·2 and y/height·scale.y: pixel (3, 2) samples
            // (2.25, 1).
            Assert.Equal(Mathf.PerlinNoise(3f / 8 * 3 * 2, 2f / 4 * 2), texture.GetPixel(3, 2).r, 5);
            // Green and blue are central differences of red across x and y; in the edge column 0
            // green is 0.
            Assert.Equal(texture.GetPixel(4, 2).r - texture.GetPixel(2, 2).r, texture.GetPixel(3, 2).g, 5);
            Assert.Equal(texture.GetPixel(3, 3).r - texture.GetPixel(3, 1).r, texture.GetPixel(3, 2).b, 5);
            Assert.Equal(0f, texture.GetPixel(0, 2).g);
            Assert.True(pixels.All(p => p.a == 1f));
            // The offset is speed times the one second elapsed, (0.1, 0.2).
            Assert.Equal(new Vector4(0.1f, 0.2f, 0, 0), instance.GetVector("_UVOffset"));
        }

        [Fact]
        public void UVWToWorldXYZTransformMapsTheUnitCubeOntoItsBoxAndSetsItsMatrices()
        {
            Host.Reset();
            var go = new GameObject("patch");
            var material = new Material(Shader.Find("Custom/Ocean"));
            go.AddComponent<MeshRenderer>().sharedMaterial = material;
            // The box is 10 units on each axis, centred on the transform in x and z and standing
            // on it in y: u runs along x, v along z, w along y.
            go.transform.position = new Vector3(0, 1, 0);
            var uvw = go.AddComponent<UVWToWorldXYZTransform>();
            Host.Step();

            var m = uvw.UV2World;
            // The centre (0.5, 0.5, 0.5) lands at (0, 1 + 5, 0) = (0, 6, 0).
            Near(new Vector3(0, 6, 0), m.MultiplyPoint(new Vector3(0.5f, 0.5f, 0.5f)));
            Near(new Vector3(-5, 1, -5), m.MultiplyPoint(Vector3.zero));
            Near(new Vector3(5, 1, -5), m.MultiplyPoint(new Vector3(1, 0, 0)));
            Near(new Vector3(-5, 1, 5), m.MultiplyPoint(new Vector3(0, 1, 0)));
            Near(new Vector3(-5, 11, -5), m.MultiplyPoint(new Vector3(0, 0, 1)));
            // World2UV undoes UV2World.
            Near(new Vector3(0.25f, 0.5f, 0.75f), uvw.World2UV.MultiplyPoint(m.MultiplyPoint(new Vector3(0.25f, 0.5f, 0.75f))));
            Assert.Equal(m, material.GetMatrix("_UV2World"));
            Assert.Equal(uvw.World2UV, material.GetMatrix("_World2UV"));
            // UV2Object leaves out the transform position, so the centre is 1 lower, at (0, 5, 0).
            Near(new Vector3(0, 5, 0), material.GetMatrix("_UV2Object").MultiplyPoint(new Vector3(0.5f, 0.5f, 0.5f)));

            // worldPos shifts the box in x and z and 90° turns it about y: the corner at (-5, -5)
            // turns to (-5, 5) and moves to (-3, 8).
            Host.SetSerializedFields(uvw, "worldPos", new Vector2(2, 3), "worldRotation", 90f);
            Host.Step();
            Near(new Vector3(2, 6, 3), uvw.UV2World.MultiplyPoint(new Vector3(0.5f, 0.5f, 0.5f)));
            Near(new Vector3(-5 + 2, 1, 5 + 3), uvw.UV2World.MultiplyPoint(Vector3.zero));
        }
    }
}
