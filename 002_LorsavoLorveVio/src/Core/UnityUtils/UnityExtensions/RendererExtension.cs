using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions
{
    /// <summary>
    /// Frees the materials a renderer holds for itself, leaving shared material assets alone.
    /// </summary>
    public static class RendererExtension
    {
        /// <summary>
        /// Destroys the renderer's instanced materials in play mode, its hidden (DontSave) material copies in the editor.
        /// </summary>
        public static void DestroyMaterials(this Renderer renderer)
        {
            if (Application.isPlaying)
            {
                foreach (var material in renderer.materials)
                {
                    Object.Destroy(material);
                }
            }
            else
            {
                foreach (var material in renderer.sharedMaterials)
                {
                    if (material != null && (material.hideFlags & HideFlags.DontSave) == HideFlags.DontSave)
                    {
                        Object.DestroyImmediate(material);
                    }
                }
            }
        }
    }
}
