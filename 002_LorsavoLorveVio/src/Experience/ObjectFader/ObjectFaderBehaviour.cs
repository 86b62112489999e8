using Lorsavo.LorveVio.Core.Shaders;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// Object fader behaviour is added to components which should be faded. It handles the exchange of the materials when
    /// a special type of rendering is needed - e.g. special shaders for metal, cutting off object based upon the window
    /// mask or rendering the glow effect.
    /// </summary>
    public class ObjectFaderBehaviour : MonoBehaviour
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the shader switcher.
        /// </summary>
        /// <value>The shader switcher.</value>
        public IShaderSwitcher ShaderSwitcher
        {
            get
            {
                return shaderSwitcher;
            }
            set
            {
                shaderSwitcher = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ObjectFaderBehaviour"/> is invert culling.
        /// In case it is invert culling the faded object is not visible. This is nessecary to show windows
        /// in architectural template.
        /// </summary>
        /// <value><c>true</c> if is invert culling; otherwise, <c>false</c>.</value>
        public bool IsInvertCulling
        {
            get
            {
                return isInvertCulling;
            }
            set
            {
                isInvertCulling = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the game object should be disabled when faded out.
        /// Would only be set to false if the game object should not be disabled - e.g. Architectural templates,
        /// should not be disabled to allow the core interactions!
        /// </summary>
        /// <value><c>true</c> if is disable on faded out; otherwise, <c>false</c>.</value>
        public bool IsDisableOnFadedOut
        {
            get
            {
                return isDisableOnFadedOut;
            }
            set
            {
                isDisableOnFadedOut = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the glow.
        /// </summary>
        /// <value>The size of the glow.</value>
        public float GlowSize
        {
            get
            {
                return glowSize;
            }
            set
            {
                glowSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the the intensity of the glow.
        /// </summary>
        /// <value>The intensity of the glow.</value>
        public float GlowPower
        {
            get
            {
                return glowPower;
            }
            set
            {
                glowPower = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the glow.
        /// </summary>
        /// <value>The color of the glow.</value>
        public Color GlowColor
        {
            get
            {
                return glowColor;
            }
            set
            {
                glowColor = value;
            }
        }

        /// <summary>
        /// Gets the materials of the object that the shader is controlling.
        /// </summary>
        /// <value>The materials that are switchable.</value>
        public IList<Material> FadeMaterials
        {
            get
            {
                return shaderSwitcher.SwitchableMaterials;
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Initializes the shader switcher with the renderers of the object and its children.
        /// </summary>
        public void Initialize(bool useSharedMaterial)
        {
            Renderer[] objectRenderer = GetComponentsInChildren<Renderer>(true);

            shaderSwitcher.Initialize(objectRenderer, useSharedMaterial);
        }

        /// <summary>
        /// Sets the fade material to the mesh object.
        /// </summary>
        public void EnableFadeMaterial()
        {
            shaderSwitcher.EnableShader();
        }

        /// <summary>
        /// Sets the actual material to the mesh object.
        /// </summary>
        public void EnableDefaultMaterial()
        {
            shaderSwitcher.DisableShader();
        }
        #endregion

        #region Monobehaviour implementation

        /// <summary>
        /// Awake this instance.
        /// </summary>
        void Awake()
        {
            // Set fade layer
            int fadeLayer = LayerUtils.GetLayerNumber(LayerEnum.FadeLayer);
            gameObject.SetLayerRecursively(fadeLayer);
        }

        #endregion

        #region Private members

        /// <summary>
        /// Indicates whether the game object is invert culling
        /// </summary>
        [SerializeField]
        private bool isInvertCulling;

        /// <summary>
        /// Indicates whether the game object should be disabled
        /// </summary>
        [SerializeField]
        private bool isDisableOnFadedOut;

        /// <summary>
        /// The size of the glow effect
        /// </summary>
        [SerializeField]
        private float glowSize;

        /// <summary>
        /// The power of the glow effect
        /// </summary>
        [SerializeField]
        private float glowPower = 1.0f;

        /// <summary>
        /// The color of the glow effect
        /// </summary>
        [SerializeField]
        private Color glowColor = Color.white;

        /// <summary>
        /// The fade materials which are used to cover the original materials
        /// </summary>
        private IList<Material> fadeMaterials;

        /// <summary>
        /// The shader switcher.
        /// </summary>
        private IShaderSwitcher shaderSwitcher;

        #endregion
    }
}
