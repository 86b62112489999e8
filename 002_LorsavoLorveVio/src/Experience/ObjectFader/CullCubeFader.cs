/*
 * Moves four clipping planes between paired start and end transforms and feeds their positions and
 * normals to the fade materials of each bound behaviour. Initialize allocates the plane records
 * and prepares every ObjectFaderBehaviour, giving it a CullCubeShaderSwitcher when it has none.
 * LerpFader blends each plane's position and facing for a fade value, and UpdateMaterial only
 * copies whatever LerpFader last stored into eight shader vectors. Index 0 to 3 of the transform
 * arrays and of cullPlanes pairs with planes A to D in the shader.
 */
using System;
using Lorsavo.LorveVio.Core.BasicTypes;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// Fades (cull and/or glow) objects using a cube boundary. 
    /// <para/> Cube is defined by the culling plane transform.
    /// </summary>
    public class CullCubeFader : ObjectFader
    {
        /// <summary>
        /// The transform arrays, cullPlanes and the A to D shader properties all assume exactly
        /// this many entries.
        /// </summary>
        private const int nbPlanes = 4;

        [HeaderAttribute("Live Preview (Standard shader only)")]
        [SerializeField]
        private bool enableLivePreview;

        [Range(0, 1)]
        [SerializeField]
        private float progress;

        private bool usingFadeMode;

        /// <summary>
        /// Plane poses at fade value 0; if the serialized array has fewer than four entries or one
        /// is unassigned, LerpFader fails at that index.
        /// </summary>
        [SerializeField]
        private Transform[] startTransform = new Transform[nbPlanes];

        /// <summary>
        /// Plane poses at fade value 1, paired by index with startTransform.
        /// </summary>
        [SerializeField]
        private Transform[] endTransform = new Transform[nbPlanes];

        /// <summary>
        /// A class rather than a struct, so LerpFader can set pos and normal through a local
        /// variable and the change lands in the cullPlanes entry.
        /// </summary>
        private class PPlane
        {
            public Vector3 pos;
            public Vector3 normal;
        }

        /// <summary>
        /// Each property ID is looked up once, on first access through the properties below, then
        /// shared by every instance; no value means not looked up yet.
        /// </summary>
        private static int? planeAOriginPropertyId;

        private static int? planeANormalPropertyId;

        private static int? planeBOriginPropertyId;

        private static int? planeBNormalPropertyId;

        private static int? planeCOriginPropertyId;

        private static int? planeCNormalPropertyId;

        private static int? planeDOriginPropertyId;

        private static int? planeDNormalPropertyId;

        private PPlane[] cullPlanes = new PPlane[nbPlanes];

        private static int PlaneAOriginProperty
        {
            get
            {
                if (!planeAOriginPropertyId.HasValue)
                {
                    planeAOriginPropertyId = Shader.PropertyToID("_PlaneAOrigin");
                }
                return planeAOriginPropertyId.Value;
            }
        }

        private static int PlaneANormalProperty
        {
            get
            {
                if (!planeANormalPropertyId.HasValue)
                {
                    planeANormalPropertyId = Shader.PropertyToID("_PlaneANormal");
                }
                return planeANormalPropertyId.Value;
            }
        }

        private static int PlaneBOriginProperty
        {
            get
            {
                if (!planeBOriginPropertyId.HasValue)
                {
                    planeBOriginPropertyId = Shader.PropertyToID("_PlaneBOrigin");
                }
                return planeBOriginPropertyId.Value;
            }
        }

        private static int PlaneBNormalProperty
        {
            get
            {
                if (!planeBNormalPropertyId.HasValue)
                {
                    planeBNormalPropertyId = Shader.PropertyToID("_PlaneBNormal");
                }
                return planeBNormalPropertyId.Value;
            }
        }

        private static int PlaneCOriginProperty
        {
            get
            {
                if (!planeCOriginPropertyId.HasValue)
                {
                    planeCOriginPropertyId = Shader.PropertyToID("_PlaneCOrigin");
                }
                return planeCOriginPropertyId.Value;
            }
        }

        private static int PlaneCNormalProperty
        {
            get
            {
                if (!planeCNormalPropertyId.HasValue)
                {
                    planeCNormalPropertyId = Shader.PropertyToID("_PlaneCNormal");
                }
                return planeCNormalPropertyId.Value;
            }
        }

        private static int PlaneDOriginProperty
        {
            get
            {
                if (!planeDOriginPropertyId.HasValue)
                {
                    planeDOriginPropertyId = Shader.PropertyToID("_PlaneDOrigin");
                }
                return planeDOriginPropertyId.Value;
            }
        }

        private static int PlaneDNormalProperty
        {
            get
            {
                if (!planeDNormalPropertyId.HasValue)
                {
                    planeDNormalPropertyId = Shader.PropertyToID("_PlaneDNormal");
                }
                return planeDNormalPropertyId.Value;
            }
        }

        /// <summary>
        /// Initialize the cull planes
        /// </summary>
        protected override void Initialize()
        {
            // New records start with zero pos and normal, so the UpdateMaterial calls below send
            // zero vectors until LerpFader sets real ones; calling Initialize again resets them.
            for (int i = 0; i < nbPlanes; i++)
            {
                cullPlanes[i] = new PPlane();
            }

            foreach (var fadeBehaviour in ObjectFaderBehaviours)
            {
                InitializeObjectFaderBehaviour(fadeBehaviour);
            }
        }

        /// <summary>
        /// Positions the object at a world-space offset from this transform, not rotated with it,
        /// and turns its forward axis toward normal; being parented here, it moves with the fader
        /// afterwards.
        /// </summary>
        private Transform CreatePlane(string name, Transform t, Vector3 offset, Vector3 normal)
        {
            var go = new GameObject();
            go.name = name;
            go.transform.parent = transform;
            go.transform.position = transform.position + offset;
            go.transform.rotation = Quaternion.LookRotation(normal);
            return go.transform;
        }

        /// <summary>
        /// Creates a default pair of planes, in reference to the culling object
        /// </summary>
        /// <remarks>Just a handy function for setting up cube-culling scenima</remarks>
        public void CreateSamplePlanes()
        {
            // Each pair starts two units out on one side and ends one unit out on the opposite
            // side, both facing the same way; for plane A that is x = +2 to x = -1 facing -x,
            // giving shader normal +x. Calling this again makes new objects and leaves the old
            // ones as children.
            startTransform[0] = CreatePlane("Plane A From", transform, Vector3.right * 2, Vector3.left);
            endTransform[0] = CreatePlane("Plane A To", transform, Vector3.left, Vector3.left);

            startTransform[1] = CreatePlane("Plane B From", transform, Vector3.back * 2, Vector3.forward);
            endTransform[1] = CreatePlane("Plane B To", transform, Vector3.forward, Vector3.forward);

            startTransform[2] = CreatePlane("Plane C From", transform, Vector3.left * 2, Vector3.right);
            endTransform[2] = CreatePlane("Plane C To", transform, Vector3.right, Vector3.right);

            startTransform[3] = CreatePlane("Plane D From", transform, Vector3.forward * 2, Vector3.back);
            endTransform[3] = CreatePlane("Plane D To", transform, Vector3.back, Vector3.back);
        }

        /// <summary>
        /// Initializes the object fader behaviour.
        /// </summary>
        /// <remarks>
        /// Called before every fade switch and executed once per bound FadeBehaviour object.
        /// </remarks>
        /// <param name="fadeBehaviour">Fade behaviour.</param>
        protected override void InitializeObjectFaderBehaviour(ObjectFaderBehaviour fadeBehaviour)
        {
            // A switcher that is already assigned is kept; the cube switcher only fills an empty
            // slot.
            if (fadeBehaviour.ShaderSwitcher == null)
            {
                fadeBehaviour.ShaderSwitcher = new CullCubeShaderSwitcher();
            }

            fadeBehaviour.Initialize(useSharedMaterial);
            UpdateMaterial(fadeBehaviour);
        }

        /// <summary>
        /// Lerps the fader.
        /// </summary>
        /// <param name="fadeValue">Fade value.</param>
        protected override void LerpFader(float fadeValue)
        {
            for (int i = 0; i < cullPlanes.Length; i++)
            {
                var plane = cullPlanes[i];
                // Example: start (2,0,0), end (-1,0,0) and fadeValue 0.5 give pos (0.5,0,0).
                var pos = Vector3.Lerp(startTransform[i].position, endTransform[i].position, fadeValue);
                // The shader gets the negated forward, so a transform facing (-1,0,0) yields
                // normal (1,0,0); the blend is not renormalized, so differing forwards give a
                // shorter vector midway and opposite forwards give zero at 0.5.
                var normal = -Vector3.Lerp(startTransform[i].forward, endTransform[i].forward, fadeValue);

                plane.pos = pos;
                plane.normal = normal;
            }
        }

        /// <summary>
        /// Updates the FadeMaterials materials using the fader settings.
        /// </summary>
        /// <remarks>
        /// Called after variables are changed or animated in the editor at runtime.
        /// </remarks>
        /// <param name="faderBehaviour">Fade behaviour.</param>
        protected override void UpdateMaterial(ObjectFaderBehaviour faderBehaviour)
        {
            // Every material of the behaviour receives all four planes.
            foreach (var material in faderBehaviour.FadeMaterials)
            {
                material.SetVector(PlaneAOriginProperty, cullPlanes[0].pos);
                material.SetVector(PlaneANormalProperty, cullPlanes[0].normal);

                material.SetVector(PlaneBOriginProperty, cullPlanes[1].pos);
                material.SetVector(PlaneBNormalProperty, cullPlanes[1].normal);

                material.SetVector(PlaneCOriginProperty, cullPlanes[2].pos);
                material.SetVector(PlaneCNormalProperty, cullPlanes[2].normal);

                material.SetVector(PlaneDOriginProperty, cullPlanes[3].pos);
                material.SetVector(PlaneDNormalProperty, cullPlanes[3].normal);
            }
        }
    }
}
