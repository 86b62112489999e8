using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    /// <summary>
    /// Looks up the Unity layer numbers of the project's named layers.
    /// </summary>
    public static class LayerUtils
    {
        public static int GetLayerNumber(LayerEnum layer)
        {
            return LayerMask.NameToLayer(layer.ToString());
        }
    }
}
