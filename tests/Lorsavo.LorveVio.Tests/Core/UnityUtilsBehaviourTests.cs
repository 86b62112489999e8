/*
 * Tests Unity-side helpers. Billboards turn toward the main camera or a given transform,
 * optionally clamped, and the AnimationHelper tween sends values by message name and removes
 * itself when done. Also covered are the NotEmpty validation attributes and the binding that
 * copies parameter manager values into an Animator. Components are often added to inactive objects
 * so their serialized fields can be set with Host.SetSerializedFields before activation, and
 * Host.FrameStep fixes the frame time used by each Host.Step.
 */
using System.Collections.Generic;
using System.Reflection;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.Validation;
using Lorsavo.LorveVio.MLC.Parameters;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Core
{
    /// <summary>
    /// Collects the values the tween sends under the message name "OnValue", in the order they
    /// arrive.
    /// </summary>
    public class ValueReceiver : MonoBehaviour
    {
        public readonly List<float> Values = new List<float>();

        void OnValue(float value)
        {
            Values.Add(value);
        }
    }

    /// <summary>
    /// Each field has one validation attribute, and the test reads the first attribute of each
    /// public field, so any new public field needs one.
    /// </summary>
    public class Validated : MonoBehaviour
    {
        [NotEmpty] public Transform target;
        [NotEmptyComponent] public Camera ownCamera;
        [NotEmptyInChildren] public Light childLight;
        [NotEmptyInParent] public Renderer parentRenderer;
    }

    /// <summary>
    /// A local Light type, so the children check reports this type's full name in its message.
    /// </summary>
    public class Light : Behaviour
    {
    }

    public class UnityUtilsBehaviourTests : EngineTest
    {
        /// <summary>
        /// Builds a target transform at position, looking along forward.
        /// </summary>
        static Transform Viewer(Vector3 position, Vector3 forward)
        {
            var viewer = new GameObject("viewer").transform;
            viewer.position = position;
            viewer.rotation = Quaternion.LookRotation(forward);
            return viewer;
        }

        [Fact]
        public void BillboardTurnsAboutItsAxisToFaceTheTarget()
        {
            Host.FrameStep = 0.05f;
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            // The camera looks along (1,-1,0), and the billboard must end at yaw 90 with pitch 0.
            // It turns about its vertical axis and ignores the camera's downward tilt.
            camera.transform.rotation = Quaternion.LookRotation(new Vector3(1, -1, 0));
            var billboard = new GameObject("billboard").AddComponent<BillboardBehaviour>();
            Host.Step(100);
            Assert.Equal(90f, billboard.transform.eulerAngles.y, 1);
            Assert.Equal(0f, billboard.transform.eulerAngles.x, 1);

            var follower = new GameObject("follower");
            // The object stays inactive until targetTransform and usePosition are set.
            follower.SetActive(false);
            var byPosition = follower.AddComponent<BillboardBehaviour>();
            // With usePosition the target is the viewer's position (0,0,5), and the expected yaw
            // is 180.
            Host.SetSerializedFields(byPosition, "targetTransform", Viewer(new Vector3(0, 0, 5), Vector3.back), "usePosition", true);
            follower.SetActive(true);
            Host.Step(100);
            Assert.Equal(180f, follower.transform.eulerAngles.y, 1);
        }

        [Fact]
        public void ClampedBillboardStopsAtItsMaximumAngle()
        {
            Host.FrameStep = 0.05f;
            var go = new GameObject("clamped");
            go.SetActive(false);
            var billboard = go.AddComponent<ClampedBillboardBehaviour>();
            // The viewer looks along +x, which is yaw 90, but maxAngles allows 30 degrees about y,
            // so the object stops at 30.
            Host.SetSerializedFields(billboard, "targetTransform", Viewer(Vector3.zero, Vector3.right), "maxAngles", new Vector3(0, 30, 0));
            go.SetActive(true);
            Host.Step(100);
            Assert.Equal(30f, go.transform.eulerAngles.y, 1);
        }

        [Fact]
        public void ClampedBillboardClampsItsTurnFromTheInitialRotation()
        {
            Host.FrameStep = 0.05f;
            var go = new GameObject("clamped");
            go.SetActive(false);
            // Starting at yaw 80, the limit counts from this rotation. The target yaw of 90 is
            // only 10 degrees away, inside the 30-degree clamp, so the object reaches 90.
            go.transform.rotation = Quaternion.Euler(0, 80, 0);
            var billboard = go.AddComponent<ClampedBillboardBehaviour>();
            Host.SetSerializedFields(billboard, "targetTransform", Viewer(Vector3.zero, Vector3.right), "maxAngles", new Vector3(0, 30, 0));
            go.SetActive(true);
            Host.Step(100);
            Assert.Equal(90f, go.transform.eulerAngles.y, 1);
        }

        [Fact]
        public void AnimationHelperSendsTheTweenedValueThenFinishesAndRemovesItself()
        {
            // At 0.25 s per frame, a 1 s tween from 0 to 10 sends 0, 2.5, 5, 7.5 and 10 over six
            // steps, then finishes and removes itself.
            Host.FrameStep = 0.25f;
            var go = new GameObject("animated");
            var receiver = go.AddComponent<ValueReceiver>();
            var helper = AnimationHelper.CreateTimed(go, 0f, 10f, 1f, "OnValue");
            bool finished = false;
            helper.SetHandlerFinished(() => finished = true);
            Assert.True(AnimationHelper.GetIsAnimationActive(go, "OnValue"));
            // Asking for a second tween on the same message name while one is active returns null.
            Assert.Null(AnimationHelper.CreateTimed(go, 3f, 3f, 1f, "OnValue"));

            Host.Step(6);
            Assert.Equal(new[] { 0f, 2.5f, 5f, 7.5f, 10f }, receiver.Values);
            Assert.True(finished);
            Assert.False(AnimationHelper.GetIsAnimationActive(go));

            // CreateVel takes a speed, so covering 2 units at 4 per second gives a time of 0.5 s.
            var slow = AnimationHelper.CreateVel(go, 0f, 2f, 4f, "OnValue");
            Assert.Equal(0.5f, slow.time);
            // Stop ends the tween by name, and after one more frame no animation remains on the
            // object.
            AnimationHelper.Stop(go, "OnValue");
            Host.Step();
            Assert.False(AnimationHelper.GetIsAnimationActive(go));
        }

        [Fact]
        public void NotEmptyAttributesReportMissingReferences()
        {
            var parent = new GameObject("parent");
            var go = new GameObject("validated");
            go.transform.SetParent(parent.transform);
            var validated = go.AddComponent<Validated>();
            var results = new Dictionary<string, string>();
            foreach (var field in typeof(Validated).GetFields())
            {
                var attribute = (ValidationAttribute)field.GetCustomAttributes(typeof(ValidationAttribute), false)[0];
                attribute.Validate(validated, field);
                results[field.Name] = attribute.IsValid ? null : attribute.ErrorMessage;
            }
            // With nothing assigned, each message names the expected type and the field, and the
            // children and parent checks also say where they looked.
            Assert.Equal("Missing reference 'UnityEngine.Transform' for the field 'target'.", results["target"]);
            Assert.Equal("Missing reference 'UnityEngine.Camera' for the field 'ownCamera'.", results["ownCamera"]);
            Assert.Equal("Missing reference 'Lorsavo.LorveVio.Tests.Core.Light' in any children for the field 'childLight'.", results["childLight"]);
            Assert.Equal("Missing reference 'UnityEngine.Renderer' in any parent for the field 'parentRenderer'.", results["parentRenderer"]);

            // Fixes each case: a target is assigned, a Camera goes on the object, a Light on a
            // child and a Renderer on the parent. Every attribute must then report valid.
            validated.target = parent.transform;
            go.AddComponent<Camera>();
            new GameObject("child", typeof(Light)).transform.SetParent(go.transform);
            parent.AddComponent<MeshRenderer>();
            foreach (var field in typeof(Validated).GetFields())
            {
                var attribute = (ValidationAttribute)field.GetCustomAttributes(typeof(ValidationAttribute), false)[0];
                attribute.Validate(validated, field);
                Assert.True(attribute.IsValid, field.Name);
            }
        }

        [Fact]
        public void ParameterChangesReachTheAnimatorWhileEnabled()
        {
            var manager = new ParameterManager();
            IoCContainer.Initialize(c => c.Register(manager));
            var go = new GameObject("animated");
            // The Animator gets one parameter of each type, and the binding matches values to them
            // by name.
            Host.SetAnimatorParameters(go.AddComponent<Animator>(),
                new AnimatorControllerParameter { name = "open", type = AnimatorControllerParameterType.Bool },
                new AnimatorControllerParameter { name = "speed", type = AnimatorControllerParameterType.Float },
                new AnimatorControllerParameter { name = "stage", type = AnimatorControllerParameterType.Int });
            var binding = go.AddComponent<MLParameterToAnimationParameter>();
            var animator = go.GetComponent<Animator>();

            manager.SetValue("open", true);
            manager.SetValue("speed", 2.5f);
            manager.SetValue("stage", 3);
            // A string sent to the Int parameter "stage" and a value for the unknown name "other"
            // are both ignored, so stage stays 3.
            manager.SetValue("stage", "four");
            manager.SetValue("other", 1f);
            Assert.True(animator.GetBool("open"));
            Assert.Equal(2.5f, animator.GetFloat("speed"));
            Assert.Equal(3, animator.GetInteger("stage"));

            // While the binding is disabled, changes don't reach the Animator. After it is enabled
            // again, 9 is sent once more and this time it is applied.
            binding.enabled = false;
            manager.SetValue("speed", 9f);
            Assert.Equal(2.5f, animator.GetFloat("speed"));
            binding.enabled = true;
            manager.SetValue("speed", 9f);
            Assert.Equal(9f, animator.GetFloat("speed"));
        }
    }
}
