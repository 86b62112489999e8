using System;
using System.Reflection;
using Lorsavo.LorveVio.Experience.Settings;
using Lorsavo.LorveVio.Player;
using Lorsavo.LorveVio.Tests.Start;
using UnityEngine;

namespace Lorsavo.LorveVio.Tests.SettingsWindows
{
    /// <summary>
    /// The running start scene with windows built beside its settings window as a scene holds them:
    /// each serialized field gets a child object with its component (windows they open excepted).
    /// Touches are set through the engine's Input on a 1280x720 screen; positions are pixels, y up.
    /// </summary>
    public abstract class SettingsWindowTest : StartTest
    {
        protected static readonly Vector2 Centre = new Vector2(640f, 360f);

        protected SettingsWindowTest()
        {
            Host.SetScreenSize(1280, 720);
        }

        protected T Window<T>(string name) where T : WindowBehaviour
        {
            T window = StartScene.BuildWindow<T>(name, scene.SettingsWindow.transform.parent);
            Fill(window);
            return window;
        }

        private static void Fill(Component component)
        {
            for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type fieldType = field.FieldType;
                    if (!field.IsDefined(typeof(SerializeField), false) || field.GetValue(component) != null
                        || typeof(WindowBehaviour).IsAssignableFrom(fieldType))
                    {
                        continue;
                    }
                    var child = new GameObject(field.Name, typeof(RectTransform));
                    child.transform.SetParent(component.transform, false);
                    if (fieldType == typeof(GameObject)) field.SetValue(component, child);
                    else if (fieldType == typeof(Transform)) field.SetValue(component, child.transform);
                    else if (typeof(Component).IsAssignableFrom(fieldType))
                    {
                        Component added = child.AddComponent(fieldType);
                        field.SetValue(component, added);
                        Fill(added);
                    }
                    else UnityEngine.Object.Destroy(child);
                }
            }
        }

        protected static void Set(object target, string name, object value)
        {
            Field(target, name).SetValue(target, value);
        }

        protected static T Get<T>(object target, string name)
        {
            return (T)Field(target, name).GetValue(target);
        }

        private static FieldInfo Field(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null) return field;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        protected static float Centimetre { get { return TouchScript.TouchManager.Instance.DotsPerCentimeter; } }

        /// <summary>
        /// A finger put down at the top of a circle of 1 cm around the centre, moved around it by the
        /// given degrees in steps of 10 (counter-clockwise on the screen when positive), then lifted.
        /// </summary>
        protected static void Circle(Vector2 centre, float degrees)
        {
            for (float angle = 0f; Math.Abs(angle) <= Math.Abs(degrees); angle += Math.Sign(degrees) * 10f)
            {
                float radians = angle * Mathf.Deg2Rad;
                Input.SetTouch(0, centre + Centimetre * new Vector2(-Mathf.Sin(radians), Mathf.Cos(radians)));
                Host.Step();
            }
            Input.EndTouch(0);
            Host.Step();
        }

        protected static void Tap(Vector2 at)
        {
            Input.SetTouch(0, at);
            Host.Step();
            Input.EndTouch(0);
            Host.Step(2);
        }
    }
}
