/*
 * Fades objects through transparency. The base class passes each fade value to LerpFader, which
 * only stores it as alpha, and then calls UpdateMaterial on every behaviour to write that alpha to
 * the behaviour's fade materials. Initialize must run before any update, because it gives each
 * behaviour its switcher and materials.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// TransparentFader utilises transparency effects and requires shaders supporting transparency effect.
    /// </summary>
    public class TransparentFader : ObjectFader
    {
        #region ObjectFader implementation

        protected override void Initialize()
        {
            foreach (ObjectFaderBehaviour objectFaderBehaviour in ObjectFaderBehaviours)
            {
                InitializeObjectFaderBehaviour(objectFaderBehaviour);
            }
        }

        protected override void InitializeObjectFaderBehaviour(ObjectFaderBehaviour fadeBehaviour)
        {
            // A switcher already assigned is kept, so only behaviours without one get the
            // transparent switcher.
            if (fadeBehaviour.ShaderSwitcher == null)
            {
                fadeBehaviour.ShaderSwitcher = new TransparentShaderSwitcher();
            }

            fadeBehaviour.Initialize(useSharedMaterial);
            UpdateMaterial(fadeBehaviour);
        }

        protected override void LerpFader(float fadeValue)
        {
            alpha = fadeValue;
        }

        protected override void UpdateMaterial(ObjectFaderBehaviour faderBehaviour)
        {
            foreach (Material fadeMaterial in faderBehaviour.FadeMaterials)
            {
                // Inverted objects get the complement, so at alpha 0.25 they are set to 0.75 and
                // fade out as the others fade in.
                if (faderBehaviour.IsInvertCulling)
                {
                    fadeMaterial.SetAlpha(1.0f - alpha);
                }
                else
                {
                    fadeMaterial.SetAlpha(alpha);
                }
            }
        }
        #endregion

        /// <summary>
        /// The alpha value of the fader
        /// </summary>
        private float alpha = 0.0f;
    }
}
