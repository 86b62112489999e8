using Lorsavo.LorveVio.Core.BasicTypes;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// Shader switcher for the plane culling object fader.
    /// </summary>
    public class CullPlaneShaderSwitcher : CullFaderSwitcher
    {
        private const string ShaderKeyword = "ICS_PLANE_FADER";

        /// <summary>
        /// Sets up the CullPlaneShaderSwitcher.
        /// </summary>
        public CullPlaneShaderSwitcher()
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
                return FaderMode.Plane;
            }
        }
    }
}
