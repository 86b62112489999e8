using System.Collections.Generic;
using Lorsavo.LorveVio.Core.BasicTypes;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions
{
    /// <summary>
    /// Layer, bounds and interface lookups over a GameObject and its children.
    /// </summary>
    public static class GameObjectExtension
    {
        public static void SetLayerRecursively(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.SetLayerRecursively(layer);
            }
        }

        /// <summary>
        /// The world bounds of all renderers of the object and its children; empty when there are none.
        /// </summary>
        public static NBounds CalculateBounds(this GameObject gameObject)
        {
            var bounds = new NBounds();
            foreach (var renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                bounds.Encapsulate(renderer.bounds);
            }
            return bounds;
        }

        public static IEnumerable<T> GetComponentsByInterface<T>(this GameObject gameObject)
        {
            var result = new List<T>();
            foreach (var component in gameObject.GetComponents<Component>())
            {
                if (component is T)
                {
                    result.Add((T)(object)component);
                }
            }
            return result;
        }

        /// <summary>
        /// Hands the object's T component to the callback once it has initialized: a component with an
        /// Initialize(Action) method is asked to initialize and calls back when finished.
        /// </summary>
        public static void GetInitializedComponent<T>(this GameObject gameObject, System.Action<T> callback)
        {
            T component = gameObject.GetComponent<T>();
            var initialize = component == null ? null : component.GetType().GetMethod("Initialize", new[] { typeof(System.Action) });
            if (initialize == null)
            {
                callback(component);
                return;
            }
            initialize.Invoke(component, new object[] { (System.Action)(() => callback(component)) });
        }
    }
}
