/*
 * Picks, for a material, the fader variant of its current shader and passes that lookup to
 * ShaderSwitcher along with the keyword each subclass supplies. LoadShader checks a cache of
 * loaded shaders, then a fixed table from shader name to Resources path, and otherwise falls back
 * to the material's own shader. The cache and table are static, so the cube, plane and sphere
 * switchers all share them.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Shaders;
using UnityEngine;
using ILogger = Lorsavo.LorveVio.Core.Logger.ILogger;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// Base class for operations that are common to all ObjectFader shader switchers.
    /// </summary>
    public class CullFaderSwitcher : ShaderSwitcher
    {
        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();
        private static readonly List<string> NotCulledShaders = new List<string>() {
            "GUI/Text Shader"
        };

        /// <summary>
        /// Keys are source shader names, values Resources paths; "Legacy Shaders/Diffuse" loads
        /// ShaderPath + "LegacyShaders/Normal-Diffuse-ObjectFader". ShaderPath is a constant, so it
        /// is usable here above its declaration.
        /// </summary>
        private static Dictionary<string, string> mapShaderToPath = new Dictionary<string, string>()
        { 
            {"Mobile/Particles/Multiply", ShaderPath + "Particle-Multiply-ObjectFader" },
            {"Mobile/Particles/Alpha Blended", ShaderPath + "Particle-Alpha-Blend-ObjectFader" },
            {"Legacy Shaders/Transparent/Diffuse", ShaderPath + "LegacyShaders/Alpha-Diffuse-ObjectFader"},
            {"Legacy Shaders/Transparent/Cutout/Diffuse", ShaderPath + "LegacyShaders/AlphaTest-Diffuse-ObjectFader" },
            {"Legacy Shaders/Transparent/Specular", ShaderPath + "LegacyShaders/Alpha-Glossy-ObjectFader" },
            {"Legacy Shaders/Self-Illumin/Diffuse", ShaderPath + "LegacyShaders/Illumin-Diffuse-ObjectFader" },
            {"Legacy Shaders/Self-Illumin/Specular", ShaderPath + "LegacyShaders/Illumin-Specular-ObjectFader" },
            {"Legacy Shaders/Bumped Diffuse", ShaderPath + "LegacyShaders/Normal-Bumped-ObjectFader" },
            {"Legacy Shaders/Bumped Specular", ShaderPath + "LegacyShaders/Normal-BumpSpec-ObjectFader" },
            {"Legacy Shaders/Diffuse", ShaderPath + "LegacyShaders/Normal-Diffuse-ObjectFader" },
            {"Legacy Shaders/Diffuse Detail", ShaderPath + "LegacyShaders/Normal-DiffuseDetail-ObjectFader" },
            {"Legacy Shaders/Specular", ShaderPath + "LegacyShaders/Normal-Glossy-ObjectFader" }
        };

        private static Dictionary<string, Shader> mapShader = new Dictionary<string, Shader>();
        protected const string ShaderPath = "Lorsavo.LorveVio.Experience/ObjectFader/Shader/";

        public CullFaderSwitcher(string shaderKeyword) : base(shaderKeyword, LoadShader)
        {
        }

        protected static Shader LoadShader(Material material)
        {
            var shaderName = material.shader.name;
            Shader shader;
            if (mapShader.TryGetValue(shaderName, out shader))
            {
                return shader;
            }

            string path;
            if (CullFaderSwitcher.mapShaderToPath.TryGetValue(shaderName, out path))
            {
                // Only successful loads are cached, so a missing resource is looked up again on
                // every call.
                shader = Resources.Load<Shader>(path);
                if (null != shader)
                {
                    mapShader.Add(shaderName, shader);
                    return shader;
                }
            }

            // GetTag yields "false" when the tag is absent, so the error is logged unless the
            // shader is in NotCulledShaders or declares OBJECT_FADER with another value.
            if (!NotCulledShaders.Contains(shaderName) && material.GetTag("OBJECT_FADER", false, "false").Equals("false"))
            {
                Log.ErrorFormat("Cannot find an object cull-fader for '{0}' on '{1}'. Create an object cull-fader for the passed shader.", shaderName, material.name);
            }

            return material.shader;
        }
    }
}
