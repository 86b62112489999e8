using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Shaders;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    public class TransparentShaderSwitcher : ShaderSwitcher
    {
        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        private Dictionary<Material, BlendMode> defaultBlendModes = new Dictionary<Material, BlendMode>();

        private static Dictionary<string, string> mapTransparentShaderToName = new Dictionary<string, string>
        {
            { "Legacy Shaders/Bumped Diffuse", "Transparent/Bumped Diffuse" },
            { "Legacy Shaders/Bumped Specular", "Transparent/Bumped Specular" },
            { "Legacy Shaders/Diffuse", "Transparent/Diffuse" },
            { "Legacy Shaders/Specular", "Transparent/Specular" },
            { "Legacy Shaders/VertexLit", "Transparent/VertexLit" }
        };
        private static Dictionary<string, Shader> mapTransparentShaders = new Dictionary<string, Shader>();

        public TransparentShaderSwitcher() : base(LoadTransparentShader)
        {
        }

        //
        // Public methods
        //
        /// <summary>
        /// Initializes with renderers and use shared materials or not.
        /// </summary>
        /// <param name="renderers">List of renderers</param>
        /// <param name="useSharedMaterial">Use shared material or not.</param>
        public override void Initialize(IList<Renderer> renderers, bool useSharedMaterial)
        {
            defaultBlendModes.Clear();
            base.Initialize(renderers, useSharedMaterial);
        }

        //
        // Protected methods
        //
        /// <summary>
        /// Initializes the specified material and shader type.
        /// </summary>
        /// <returns><c>true</c>, if it was able to convert, <c>false</c> otherwise.</returns>
        /// <param name="material">Material.</param>
        /// <param name="isStandardShader">If set to <c>true</c> is standard shader.</param>
        protected override bool Initialize(Material material, bool isStandardShader)
        {
            if (!isStandardShader)
            {
                // don't convert material properties and return a new legacy shader material
                return base.Initialize(material, isStandardShader);
            }
            else
            {
                // get the default blend mode
                BlendMode? materialBlendMode = material.GetBlendMode();
                if (materialBlendMode != null)
                {
                    defaultBlendModes.Add(material, materialBlendMode.Value);
                    return true;
                }
                else return false;
            }
        }

        //
        // Overrides ShaderSwitcher
        //
        public override void EnableShader()
        {
            base.EnableShader();

            foreach (var material in StandardMaterials)
            {
                material.SetupMaterialWithBlendMode(BlendMode.Fade);
            }
        }

        public override void DisableShader()
        {
            base.DisableShader();

            foreach (var material in StandardMaterials)
            {
                material.SetupMaterialWithBlendMode(defaultBlendModes[material]);
            }
        }

        //
        // Private methods
        //

        /// <summary>
        /// Loads the transparent shader.
        /// </summary>
        /// <returns>The transparent shader.</returns>
        private static Shader LoadTransparentShader(Material material)
        {
            var materialShaderName = material.shader.name;

            Shader transparentShader;
            if (mapTransparentShaders.TryGetValue(materialShaderName, out transparentShader))
            {
                return transparentShader;
            }
            else if (materialShaderName.Contains("Transparent"))
            {
                // the shader is transparent, return it.
                return material.shader;
            }
            else
            {
                string transparentShaderName;
                if (mapTransparentShaderToName.TryGetValue(materialShaderName, out transparentShaderName))
                {
                    // find shader
                    transparentShader = Shader.Find(transparentShaderName);
                }

                if (transparentShader != null)
                {
                    mapTransparentShaders.Add(materialShaderName, transparentShader);

                    return transparentShader;
                }
                else
                {
                    Log.ErrorFormat("Can not find an object-fader for '{0}'. Create an object-fader for the passed shader.", materialShaderName);
                    return null;
                }
            }
        }

    }
}
