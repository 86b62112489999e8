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
    }
}
