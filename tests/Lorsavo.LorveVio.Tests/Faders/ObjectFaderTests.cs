/*
 * Tests the material-driven faders (plane, cube, sphere, transparent and animateable plane) on a
 * box whose renderer holds a legacy Diffuse material and a Standard material. Setup names layer 8
 * and registers an IUnityProvider in IoCContainer. AddFader writes the serialized fields while the
 * object is inactive and then activates it. Host.Step advances frames. Assertions read shader
 * names, keywords and shader properties to check that a fade swaps in fader shaders and drives
 * plane, cube, sphere or alpha values each frame. They also check that the original shaders come
 * back once faded in.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.ObjectFader;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Faders
{
    public class ObjectFaderTests
    {
        /// <summary>
        /// Prefix of the shader names the cull faders switch legacy materials to, as the asserted
        /// names show.
        /// </summary>
        const string FaderShaders = "Lorsavo.LorveVio.Experience/ObjectFader/Shader/";

        // The engine and services as the start sets them up: the fade layer named, a Unity provider registered.
        static void Setup()
        {
            Host.Reset();
            Host.FrameStep = 0.1f;
            // The first test asserts that the faded box ends up on layer 8, the layer named here.
            Host.SetLayerName(8, "FadeLayer");
            var provider = UnityProvider.Create(new GameObject("provider").AddComponent<MonoBehaviour>());
            IoCContainer.Initialize(c => c.Register<IUnityProvider>(provider));
        }

        // A box of size 2 at the origin with a legacy and a Standard material.
        static GameObject Box(out Renderer renderer)
        {
            var box = new GameObject("box");
            // The bounds are 2 units across and centred at the origin, so the box spans -1 to 1 on
            // each axis.
            box.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one * 2f) };
            renderer = box.AddComponent<MeshRenderer>();
            var standard = new Material(Shader.Find("Standard")) { name = "metal" };
            // _Mode 0 is the Standard shader's Opaque mode; TransparentFader must put it back
            // after fading.
            standard.SetFloat("_Mode", 0f);
            standard.color = Color.white;
            renderer.sharedMaterials = new[] { new Material(Shader.Find("Legacy Shaders/Diffuse")) { name = "wall" }, standard };
            return box;
        }

        static T AddFader<T>(params object[] fields) where T : ObjectFader
        {
            var go = new GameObject("fader");
            // The object stays inactive while the fields are written, so the fader's start-up
            // code, which Unity runs on activation, sees the test's values rather than defaults.
            go.SetActive(false);
            var fader = go.AddComponent<T>();
            Host.SetSerializedFields(fader, fields);
            go.SetActive(true);
            return fader;
        }

        [Fact]
        public void CullPlaneFaderSwitchesShadersMovesThePlaneAndDeactivatesWhenFadedOut()
        {
            Setup();
            Renderer renderer;
            var box = Box(out renderer);
            // Fields are passed as name/value pairs: the box is the only faded object, it is
            // hidden when faded out, and glowSize is 0.5.
            var fader = AddFader<CullPlaneFader>("objectsToFade", new List<GameObject> { box }, "isDisableOnFadedOut", true, "glowSize", 0.5f);
            var log = new List<string>();
            fader.FadeInStartedEvent += (s, e) => log.Add("in started");
            fader.FadeInEndedEvent += (s, e) => log.Add("in ended");
            fader.FadeOutStartedEvent += (s, e) => log.Add("out started");
            fader.FadeOutEndedEvent += (s, e) => log.Add("out ended");

            // Just adding the fader moved the box to the fade layer and deactivated it, because
            // the fader starts faded out with isDisableOnFadedOut set.
            Assert.Equal(8, box.layer);
            Assert.False(box.activeSelf);
            var wall = renderer.sharedMaterials[0];
            var metal = renderer.sharedMaterials[1];
            // The plane starts 0.5 below the box's bottom face at -1, matching glowSize; it ends
            // 0.5 above the top at 1.5.
            Assert.Equal(-1.5f, wall.GetVector("_PlaneOrigin").y, 4);

            // FadeIn reactivates the box and gives the legacy material its fader shader; the
            // Standard material keeps its shader and only gains the keyword.
            fader.FadeIn();
            Assert.True(box.activeSelf);
            Assert.Equal(FaderShaders + "LegacyShaders/Normal-Diffuse-ObjectFader", wall.shader.name);
            Assert.True(wall.IsKeywordEnabled("ICS_PLANE_FADER"));
            Assert.True(metal.IsKeywordEnabled("ICS_PLANE_FADER"));
            Host.Step(6);
            float y = wall.GetVector("_PlaneOrigin").y;
            // Six frames into the fade, the plane lies strictly between its start height and its
            // end height.
            Assert.InRange(y, -1.4f, 1.4f);
            Assert.Equal(new Vector4(0, 1, 0, 0), wall.GetVector("_PlaneNormal"));
            Assert.Equal(1, wall.GetInt("_InvertCulling"));
            Assert.Equal(0.5f, metal.GetFloat("_GlowSize"));
            Host.Step(6);

            // After twelve frames the fade is done: the plane is at its end height, and both
            // materials are back on their own shaders without the keyword.
            Assert.Equal(FadeState.FadedIn, fader.FadeState);
            Assert.Equal(1.5f, wall.GetVector("_PlaneOrigin").y, 4);
            Assert.Equal("Legacy Shaders/Diffuse", wall.shader.name);
            Assert.False(wall.IsKeywordEnabled("ICS_PLANE_FADER"));
            Assert.False(metal.IsKeywordEnabled("ICS_PLANE_FADER"));

            fader.FadeOut();
            Host.Step(12);
            Assert.False(box.activeSelf);
            // Each started and ended event fires once per fade, in this order.
            Assert.Equal(new[] { "in started", "in ended", "out started", "out ended" }, log);
        }

        [Fact]
        public void CullPlaneFaderTakesSharedMaterialsOnceAndHidesAnObjectAddedWhileFadedOut()
        {
            Setup();
            Renderer renderer, added;
            var box = Box(out renderer);
            var lid = new GameObject("lid");
            lid.transform.SetParent(box.transform);
            // The child reuses the box's wall material object and has a null slot, so the fader
            // meets the same shared material twice and must cope with the empty entry.
            lid.AddComponent<MeshRenderer>().sharedMaterials = new[] { renderer.sharedMaterials[0], null };
            var fader = AddFader<CullPlaneFader>("objectsToFade", new List<GameObject> { box }, "useSharedMaterial", true);
            fader.FadeIn();
            Host.Step(12);
            Assert.Equal("Legacy Shaders/Diffuse", renderer.sharedMaterials[0].shader.name);
            fader.FadeOut();
            Host.Step(12);
            // Once faded out, the shared material keeps the fader shader, so the hidden state
            // shows on the real asset.
            Assert.Equal(FaderShaders + "LegacyShaders/Normal-Diffuse-ObjectFader", renderer.sharedMaterials[0].shader.name);

            // An object added while the fader is faded out gets the fader shader at once, so it
            // starts hidden like the others.
            fader.AddObjectToFader(Box(out added));
            Assert.Equal(FaderShaders + "LegacyShaders/Normal-Diffuse-ObjectFader", added.sharedMaterials[0].shader.name);
        }

        [Fact]
        public void CullPlaneFaderWarnsWhenItsObjectsHaveNoBounds()
        {
            Setup();
            var warnings = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Warning) warnings.Add(text); };
            Application.logMessageReceived += onLog;
            try
            {
                // An object without a renderer yields no bounds; the fader logs a warning on
                // start-up instead of throwing.
                AddFader<CullPlaneFader>("objectsToFade", new List<GameObject> { new GameObject("empty") });
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            Assert.Contains(warnings, w => w.Contains("ComputeStartEndPosition(): could not calculate bounds"));
        }

        [Fact]
        public void TransparentFaderFadesAlphaThroughTheFadeBlendModeAndRestoresTheMaterials()
        {
            Setup();
            Renderer renderer;
            var box = Box(out renderer);
            var fader = AddFader<TransparentFader>("objectsToFade", new List<GameObject> { box });
            var wall = renderer.sharedMaterials[0];
            var metal = renderer.sharedMaterials[1];

            // FadeIn moves the legacy material to Transparent/Diffuse and puts the Standard
            // material in mode 2 (Fade) with a destination blend of 10, which is
            // BlendMode.OneMinusSrcAlpha.
            fader.FadeIn();
            Assert.Equal("Transparent/Diffuse", wall.shader.name);
            Assert.Equal(2f, metal.GetFloat("_Mode"));
            Assert.Equal(10, metal.GetInt("_DstBlend"));
            Host.Step(5);
            Assert.InRange(metal.color.a, 0.05f, 0.95f);
            // Both materials receive the same alpha on each frame.
            Assert.Equal(metal.color.a, wall.color.a);
            Host.Step(7);

            // When the fade ends, alpha is 1 and both materials are back to their opaque setup:
            // the original shader, mode 0 and a destination blend of 0.
            Assert.Equal(1f, metal.color.a);
            Assert.Equal("Legacy Shaders/Diffuse", wall.shader.name);
            Assert.Equal(0f, metal.GetFloat("_Mode"));
            Assert.Equal(0, metal.GetInt("_DstBlend"));
        }

        [Fact]
        public void CubeAndSphereFadersLerpTheirPlanesAndRadius()
        {
            Setup();
            Renderer renderer;
            var box = Box(out renderer);
            var starts = new Transform[4];
            var ends = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                starts[i] = new GameObject("from").transform;
                starts[i].position = new Vector3(i, 0, 0);
                ends[i] = new GameObject("to").transform;
                ends[i].position = new Vector3(i, 2, 0);
                // Each end transform sits two units above its start and faces up.
                ends[i].rotation = Quaternion.LookRotation(Vector3.up);
            }
            var cube = AddFader<CullCubeFader>("objectsToFade", new List<GameObject> { box }, "startTransform", starts, "endTransform", ends);
            cube.FadeIn();
            Assert.True(renderer.sharedMaterials[0].IsKeywordEnabled("ICS_CUBE_FADER"));
            Host.Step(12);
            var wall = renderer.sharedMaterials[0];
            // Plane D takes index 3, so its origin is the fourth end position, (3, 2, 0). Plane
            // A's normal comes out as its end transform's forward (0, 1, 0) negated.
            Assert.Equal(new Vector4(3, 2, 0, 0), wall.GetVector("_PlaneDOrigin"));
            Assert.Equal(new Vector4(0, -1, 0, 0), wall.GetVector("_PlaneANormal"));

            Renderer ball;
            var sphereBox = Box(out ball);
            var centre = new GameObject("centre").transform;
            centre.position = new Vector3(0, 1, 0);
            var sphere = AddFader<CullSphereFader>("objectsToFade", new List<GameObject> { sphereBox }, "sphereTransform", centre, "sphereRadius", 4f);
            sphere.FadeIn();
            // The sphere keyword is set on the Standard material as well as on the legacy one.
            Assert.True(ball.sharedMaterials[1].IsKeywordEnabled("ICS_SPHERE_FADER"));
            Host.Step(5);
            float radius = ball.sharedMaterials[0].GetFloat("_SphereRadius");
            // Mid-fade, the radius lies between 0 and the configured 4, and the origin follows the
            // centre transform at (0, 1, 0).
            Assert.InRange(radius, 0.1f, 3.9f);
            Assert.Equal(new Vector4(0, 1, 0, 0), ball.sharedMaterials[0].GetVector("_SphereOrigin"));
            Host.Step(7);
            Assert.Equal(4f, ball.sharedMaterials[0].GetFloat("_SphereRadius"));
        }

        [Fact]
        public void CullFaderLogsAnErrorForAShaderWithoutAFaderAndKeepsIt()
        {
            Setup();
            var errors = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
            Application.logMessageReceived += onLog;
            var box = new GameObject("box");
            var renderer = box.AddComponent<MeshRenderer>();
            // Custom/Toon has no matching fader shader, so the fader logs an error naming the
            // shader and the material. It keeps the shader and still enables the plane keyword.
            renderer.sharedMaterial = new Material(Shader.Find("Custom/Toon")) { name = "toon" };
            try
            {
                var fader = AddFader<CullPlaneFader>("objectsToFade", new List<GameObject> { box });
                fader.FadeIn();
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            Assert.Contains(errors, e => e.Contains("Cannot find an object cull-fader for 'Custom/Toon' on 'toon (Instance)'"));
            Assert.Equal("Custom/Toon", renderer.sharedMaterial.shader.name);
            Assert.True(renderer.sharedMaterial.IsKeywordEnabled("ICS_PLANE_FADER"));
        }

        [Fact]
        public void AnimateableCullPlaneFaderDrivesCopiedMaterialsFromProgress()
        {
            // No Setup is done here: this fader is built without the container and without the
            // layer name.
            Host.Reset();
            Renderer renderer;
            var box = Box(out renderer);
            var original = renderer.sharedMaterials[0];
            var empty = new GameObject("empty slot");
            empty.transform.SetParent(box.transform);
            // A child renderer with one empty material slot checks that null materials are passed
            // over.
            empty.AddComponent<MeshRenderer>().sharedMaterials = new Material[1];
            var start = new GameObject("start").transform;
            var end = new GameObject("end").transform;
            end.position = new Vector3(0, 4, 0);
            end.rotation = Quaternion.LookRotation(Vector3.right);
            box.SetActive(false);
            var fader = box.AddComponent<AnimateableCullPlaneFader>();
            // A progress of 0.25 on the way from the origin to (0, 4, 0) gives a plane origin of
            // (0, 1, 0). invertCulling true shows up in the shader as -1.
            Host.SetSerializedFields(fader, "start", start, "end", end, "progress", 0.25f, "useSharedMaterial", false, "invertCulling", true);
            box.SetActive(true);
            // One frame lets the fader apply progress; with useSharedMaterial false it works on a
            // copy, and the original wall material is left without the keyword.
            Host.Step();

            var copy = renderer.sharedMaterials[0];
            Assert.NotSame(original, copy);
            Assert.Equal("wall (Instance)", copy.name);
            Assert.True(copy.IsKeywordEnabled("ICS_PLANE_FADER"));
            Assert.False(original.IsKeywordEnabled("ICS_PLANE_FADER"));
            Assert.Equal(new Vector4(0, 1, 0, 0), copy.GetVector("_PlaneOrigin"));
            Assert.Equal(-1, copy.GetInt("_InvertCulling"));
            // Only the length of the normal is checked; it must be 1.
            Assert.Equal(1f, ((Vector3)copy.GetVector("_PlaneNormal")).magnitude, 4);

            // Disabling the fader clears the keyword on the copy. Destroying the fader and
            // stepping two frames destroys the copy too, which Unity's overloaded == then reports
            // as null.
            fader.enabled = false;
            Assert.False(copy.IsKeywordEnabled("ICS_PLANE_FADER"));
            UnityEngine.Object.Destroy(fader);
            Host.Step(2);
            Assert.True(copy == null);
        }
    }
}
