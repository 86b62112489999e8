using Lorsavo.LorveVio.Core.BasicTypes;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// Shader switcher for the sphere culling object fader.
    /// </summary>
    public class CullSphereShaderSwitcher : CullFaderSwitcher
    {
        private const string ShaderKeyword = "ICS_SPHERE_FADER";

        /// <summary>
        /// Sets up the CullSphereShaderSwitcher.
        /// </summary>
        public CullSphereShaderSwitcher()
            : base(ShaderKeyword)
        {
        }

        /// <summary>
        /// Returns this instances fade mode.
        /// </summary>
        /// <value>The fade mode.</value>
        protected override FaderMode FaderMode
        {
            get
            {
                return FaderMode.Sphere;
            }
        }
    }
}
