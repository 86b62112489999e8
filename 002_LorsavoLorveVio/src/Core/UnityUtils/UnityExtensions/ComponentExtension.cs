using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions
{
    /// <summary>
    /// Lookups on a component's game object.
    /// </summary>
    public static class ComponentExtension
    {
        /// <summary>
        /// The names of the game object and its parents from the root, joined by '/'.
        /// </summary>
        public static string GetGameObjectPath(this Component component)
        {
            string path = component.gameObject.name;
            for (Transform parent = component.transform.parent; parent != null; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }
            return path;
        }
    }
}
