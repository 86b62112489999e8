/*
 * Material settings are read and written through the shader properties _Mode, _SrcBlend, _DstBlend
 * and _ZWrite, and through shader keywords. SetupMaterialWithBlendMode stores the mode in _Mode,
 * which GetBlendMode reads back. It then hands each mode's render type tag, blend factors, depth
 * write, keyword and render queue to Setup. Fader keywords sit in a table indexed by the integer
 * value of FaderMode, so those values must match the table positions.
 */
using Lorsavo.LorveVio.Core.BasicTypes;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions
{
    /// <summary>
    /// Alpha, blend mode (as the Standard shader's inspector sets it) and cull fader mode of a material.
    /// </summary>
    public static class MaterialExtension
    {
        /// <summary>
        /// Index 0 is a placeholder the loop never touches, so a mode whose value is 0, or any
        /// value outside 1 to 3, enables no keyword and disables all three.
        /// </summary>
        private static readonly string[] FaderKeywords = { null, "ICS_PLANE_FADER", "ICS_CUBE_FADER", "ICS_SPHERE_FADER" };

        public static void SetAlpha(this Material material, float alpha)
        {
            // Material.color returns a struct, so the alpha is changed on a local copy and written
            // back.
            var color = material.color;
            color.a = alpha;
            material.color = color;
        }

        /// <summary>
        /// The Standard shader blend mode of the material, null when it has none.
        /// </summary>
        public static BlendMode? GetBlendMode(this Material material)
        {
            if (!material.HasProperty("_Mode"))
            {
                return null;
            }
            // _Mode is stored as a float and truncated to int before the cast; a value outside the
            // BlendMode range still casts without error.
            return (BlendMode)(int)material.GetFloat("_Mode");
        }

        public static void SetupMaterialWithBlendMode(this Material material, BlendMode blendMode)
        {
            material.SetFloat("_Mode", (float)blendMode);
            // A value matching none of the four cases leaves only _Mode changed.
            switch (blendMode)
            {
                case BlendMode.Opaque:
                    // An empty RenderType clears the override, a null keyword turns all three
                    // alpha keywords off, and queue -1 falls back to the shader's own queue.
                    Setup(material, "", UnityEngine.Rendering.BlendMode.One, UnityEngine.Rendering.BlendMode.Zero, true, null, -1);
                    break;
                case BlendMode.Cutout:
                    Setup(material, "TransparentCutout", UnityEngine.Rendering.BlendMode.One, UnityEngine.Rendering.BlendMode.Zero, true, "_ALPHATEST_ON", 2450);
                    break;
                case BlendMode.Fade:
                    Setup(material, "Transparent", UnityEngine.Rendering.BlendMode.SrcAlpha, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, false, "_ALPHABLEND_ON", 3000);
                    break;
                case BlendMode.Transparent:
                    // This differs from Fade only in the source factor and keyword: colour is
                    // added unscaled (One), so it is taken as already multiplied by alpha.
                    Setup(material, "Transparent", UnityEngine.Rendering.BlendMode.One, UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha, false, "_ALPHAPREMULTIPLY_ON", 3000);
                    break;
            }
        }

        /// <summary>
        /// Turns on the keyword of the given cull fader and off those of the others (all off for FaderMode.Off).
        /// </summary>
        public static void SetupMaterialWithFaderMode(this Material material, FaderMode faderMode)
        {
            // Starts at 1 so the null placeholder is never passed to EnableKeyword or
            // DisableKeyword.
            for (int i = 1; i < FaderKeywords.Length; i++)
            {
                if (i == (int)faderMode)
                {
                    material.EnableKeyword(FaderKeywords[i]);
                }
                else
                {
                    material.DisableKeyword(FaderKeywords[i]);
                }
            }
        }

        /// <summary>
        /// After this runs, exactly one alpha keyword is on when keyword names one of them, and
        /// none when it is null, so switching modes leaves no stale keyword enabled.
        /// </summary>
        private static void Setup(Material material, string renderType, UnityEngine.Rendering.BlendMode src, UnityEngine.Rendering.BlendMode dst, bool zWrite, string keyword, int renderQueue)
        {
            material.SetOverrideTag("RenderType", renderType);
            material.SetInt("_SrcBlend", (int)src);
            material.SetInt("_DstBlend", (int)dst);
            material.SetInt("_ZWrite", zWrite ? 1 : 0);
            foreach (var name in new[] { "_ALPHATEST_ON", "_ALPHABLEND_ON", "_ALPHAPREMULTIPLY_ON" })
            {
                if (name == keyword)
                {
                    material.EnableKeyword(name);
                }
                else
                {
                    material.DisableKeyword(name);
                }
            }
            material.renderQueue = renderQueue;
        }
    }
}
