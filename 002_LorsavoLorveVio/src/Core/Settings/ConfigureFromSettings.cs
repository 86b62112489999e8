/*
 * MonoBehaviour that pushes values from Settings into components on its own GameObject when it
 * wakes. Each entry set in the inspector names a settings key, a component chosen by short type
 * name and occurrence index, and a field or property and/or a method. The setting's string is
 * converted to the member's type and then written or passed in by reflection. Settings are
 * injected in Awake before any entry is applied, and KeyUpdated applies every entry again.
 */
using System;
using System.Reflection;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Settings
{
    public class ConfigureFromSettings : MonoBehaviourWithLogger
    {
        [Serializable]
        public struct ConfigEntry
        {
            /// <summary>
            /// Compared against the component's Type.Name, the short name without a namespace.
            /// </summary>
            public string ComponentType;
            /// <summary>
            /// Zero-based position among this GameObject's components that have that type name.
            /// </summary>
            public int Index;
            public string FieldOrPropertyName;
            public string MethodName;
            public bool IgnoreContext;
            public string Key;
        }

        [SerializeField]
        protected ConfigEntry[] configEntries;

        [Inject]
        protected Core.Settings.Settings settings;

        public ConfigureFromSettings()
        {
        }

        protected void Awake()
        {
            // BuildUp fills the [Inject] settings field, and it must come before SetValues, which
            // reads settings.
            IoCContainer.Instance.BuildUp(this);
            SetValues();
        }

        private void SetValues()
        {
            foreach (var entry in configEntries)
            {
                // A null value skips the entry and leaves the member at its current value.
                var value = settings.GetString(entry.Key, entry.IgnoreContext ? null : this.gameObject, this);
                if (value == null)
                    continue;

                // Stays the GameObject itself when no component matches, and members are then
                // looked up on GameObject.
                object target = gameObject;
                int at = 0;
                foreach (var comp in GetComponents<Component>())
                {
                    // Because && short-circuits, at only counts type matches. Example: with Index
                    // 1 and components [A, B, A], the first A checks 0 and is passed over, B is
                    // skipped without counting, and the second A checks 1 and is chosen.
                    if (comp.GetType().Name == entry.ComponentType && at++ == entry.Index)
                    {
                        target = comp;
                        break;
                    }
                }

                if (target == null)
                {
                    Log.Error("could not find component " + entry.ComponentType + "/" + entry.Index);
                    break;
                }

                if (!string.IsNullOrEmpty(entry.FieldOrPropertyName))
                {
                    // A field is tried before a property of the same name; public and non-public
                    // instance members both qualify.
                    var field = target.GetType().GetField(entry.FieldOrPropertyName, (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy));
                    if (field != null)
                    {
                        field.SetValue(target, ConvertString(value, field.FieldType));
                    }
                    else
                    {
                        var prop = target.GetType().GetProperty(entry.FieldOrPropertyName, (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy));
                        if (prop == null)
                        {
                            Log.Error("could not find field or property " + entry.FieldOrPropertyName + " on component " + entry.ComponentType + "/" + entry.Index);
                        }
                        else
                        {
                            prop.SetValue(target, ConvertString(value, prop.PropertyType), null);
                        }
                    }
                }

                // Runs in addition to any field or property write, passing the value converted to
                // the type of the method's first parameter.
                if (!string.IsNullOrEmpty(entry.MethodName))
                {
                    var methodInfo = target.GetType().GetMethod(entry.MethodName, (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy));
                    if (methodInfo == null)
                    {
                        Log.Error("could not find method " + entry.MethodName + " on component " + entry.ComponentType + "/" + entry.Index);
                    }
                    else
                    {
                        methodInfo.Invoke(target, new object[] { ConvertString(value, methodInfo.GetParameters()[0].ParameterType) });
                    }
                }
            }
        }

        private object ConvertString(string value, Type type)
        {
            if (type == typeof (bool))
            {
                int set;
                // Only empty text, "false" or "0" (trimmed, any case) gives false; any other text,
                // such as "no", gives true.
                if (string.IsNullOrEmpty(value) || value.Trim().ToLower() == "false" || value.Trim().ToLower() == "0")
                    set = 0;
                else
                    set = 1;

                return set != 0;
            }
            else if (type == typeof(int))
            {
                // int.Parse and float.Parse use the current culture and throw on malformed text,
                // which ends the loop over the remaining entries.
                return int.Parse(value);
            }
            else if (type == typeof(float))
            {
                return float.Parse(value);
            }
            else
                return value;
        }

        /// <summary>
        /// Ignores which key changed and applies every entry again.
        /// </summary>
        internal void KeyUpdated(string key, string value)
        {
            SetValues();
        }
    }
}
