using Lorsavo.LorveVio.Core.BasicTypes;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// Shader switcher for the cube culling object fader.
    /// </summary>
    public class CullCubeShaderSwitcher : CullFaderSwitcher
    {
        private const string ShaderKeyword = "ICS_CUBE_FADER";

        /// <summary>
        /// Sets up the CullCubeShaderSwitcher.
        /// </summary>
        public CullCubeShaderSwitcher()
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
                return FaderMode.Cube;
            }
        }
    }
}
