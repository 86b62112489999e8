using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ObjectFader
{
    /// <summary>
    /// The <c>ObjectFader</c> class allows to fade a specific object and its children over a certain time. Fade functions are
    /// covered with shaders. The class can be derived to create a fader for special purposes - e.g. to make an object usable
    /// as a window.
    /// </summary>
    public class ObjectFader : MonoBehaviourWithLogger, IObjectFader
    {
        #region Inspector properties

        /// <summary>
        /// Fade in duration.
        /// </summary>
        [SerializeField]
        private float fadeInDuration = 1f;

        /// <summary>
        /// Fade out duration
        /// </summary>
        [SerializeField]
        private float fadeOutDuration = 1f;

        /// <summary>
        /// Fade curve to use for the fade effect
        /// </summary>
        [SerializeField]
        private AnimationCurve fadeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        /// <summary>
        /// List of objects to fade (objects needs to have a Collider or Renderer attached)
        /// </summary>
        [SerializeField]
        protected List<GameObject> objectsToFade;

        /// <summary>
        /// Glow factor to apply
        /// </summary>
        [SerializeField]
        private float glowPower = 1.0f;

        /// <summary>
        /// Glow color to apply
        /// </summary>
        [SerializeField]
        private Color glowColor = Color.white;

        /// <summary>
        /// Inverts the culling of the Shader - i.e. the object will be hidden as actual object faded out
        /// </summary>
        [SerializeField]
        private bool isInvertCulling;

        /// <summary>
        /// Defines if object will be disabled if faded out - warning: this will disable any functionality, do only use if
        /// otherwise object is hidden behind a collider anyway
        /// </summary>
        [SerializeField]
        private bool isDisableOnFadedOut;

        /// <summary>
        /// Keeps the cull shaders active instead of switching back to the default materials
        /// </summary>
        [SerializeField]
        private bool isAlwaysUseCullShader;

        /// <summary>
        /// Has only an effect when fader parameters are changed - allows to have a live view on the faded object
        /// </summary>
        [SerializeField]
        private bool isUpdateEveryFrame;

        /// <summary>
        /// Indicates if shared or unique materials/instancing materials should be used
        /// </summary>
        [Tooltip("This value should not be changed at runtime in Editor")]
        [SerializeField]
        protected bool useSharedMaterial;

        /// <summary>
        /// Allows to change the glow at runtime on a specific ObjectFader - be aware do not change it on a shared material!
        /// </summary>
        [SerializeField]
        private float glowSize;

        #endregion

        #region Injected members

        /// <summary>
        /// The unity provider.
        /// </summary>
        [Inject] protected LorveVio.Core.UnityUtils.IUnityProvider unityProvider;

        #endregion

        #region Public properties

        /// <summary>
        /// Event called when fade in started
        /// </summary>
        public event EventHandler<EventArgs> FadeInStartedEvent;

        /// <summary>
        /// Event called when fade in ended
        /// </summary>
        public event EventHandler<EventArgs> FadeInEndedEvent;

        /// <summary>
        /// Event called when fade out started
        /// </summary>
        public event EventHandler<EventArgs> FadeOutStartedEvent;

        /// <summary>
        /// Event called when fade out ended
        /// </summary>
        public event EventHandler<EventArgs> FadeOutEndedEvent;

        /// <summary>
        /// Fade state of the fader
        /// </summary>
        public FadeState FadeState
        {
            get
            {
                return fader.FadeState;
            }
        }
        #endregion

        #region Protected properties

        /// <summary>
        /// Shader property id for the glow size
        /// </summary>
        protected static int GlowSizeProperty
        {
            get
            {
                if (glowSizePropertyId == null)
                {
                    glowSizePropertyId = Shader.PropertyToID("_GlowSize");
                }
                return glowSizePropertyId.Value;
            }
        }

        /// <summary>
        /// Shader property id for the glow power
        /// </summary>
        protected static int GlowPowerProperty
        {
            get
            {
                if (glowPowerPropertyId == null)
                {
                    glowPowerPropertyId = Shader.PropertyToID("_GlowPower");
                }
                return glowPowerPropertyId.Value;
            }
        }

        /// <summary>
        /// Shader property id for the glow color
        /// </summary>
        protected static int GlowColorProperty
        {
            get
            {
                if (glowColorPropertyId == null)
                {
                    glowColorPropertyId = Shader.PropertyToID("_GlowColor");
                }

                return glowColorPropertyId.Value;
            }
        }

        /// <summary>
        /// Shader property id for the invert culling
        /// </summary>
        protected static int InvertCullingProperty
        {
            get
            {
                if (invertCullingPropertyId == null)
                {
                    invertCullingPropertyId = Shader.PropertyToID("_InvertCulling");
                }

                return invertCullingPropertyId.Value;
            }
        }

        /// <summary>
        /// Glow size to use. Decreases linearly to the edges of the mesh
        /// </summary>
        protected float GlowSize
        {
            get { return glowSize; }
        }

        /// <summary>
        /// Glow power to use
        /// </summary>
        protected float GlowPower
        {
            get { return glowPower; }
        }

        /// <summary>
        /// Glow color to use
        /// </summary>
        protected Color GlowColor
        {
            get { return glowColor; }
        }

        /// <summary>
        /// Object is to be hidden when faded out.
        /// </summary>
        protected bool IsInvertCulling
        {
            get { return isInvertCulling; }
        }

        /// <summary>
        /// List of the object fader behaviours which are used to cover the objects in special shaders to allow the fade functionality.
        /// </summary>
        protected List<ObjectFaderBehaviour> ObjectFaderBehaviours
        {
            get { return objectFaderBehaviours; }
        }

        #endregion

        #region ObjectFader implementation - can be overwritten

        /// <summary>
        /// Initialize the <see cref="ObjectFader"/> object for derived classes.
        /// </summary>
        protected virtual void Initialize()
        {

        }

        /// <summary>
        /// Initializes the given object fader behaviour for derived classes.
        /// </summary>
        /// <param name="fadeBehaviour">Fade behaviour to initialize.</param>
        protected virtual void InitializeObjectFaderBehaviour(ObjectFaderBehaviour fadeBehaviour)
        {

        }

        /// <summary>
        /// Lerps the fader between it's values for derived classes.
        /// </summary>
        /// <param name="fadeValue">Fade value.</param>
        protected virtual void LerpFader(float fadeValue)
        {

        }

        /// <summary>
        /// Updates the material of the given faderBehaviour for derived classes.
        /// </summary>
        /// <param name="faderBehaviour">Fader behaviour.</param>
        protected virtual void UpdateMaterial(ObjectFaderBehaviour faderBehaviour)
        {

        }

        #endregion

        #region MonoBehaviour overrides

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            IoCContainer.Instance.BuildUp(this);

            fader = Fader.Create(fadeCurve, unityProvider);

            // For each object which should be faded - setup the needed components, if not given
            objectFaderBehaviours = new List<ObjectFaderBehaviour>();
            foreach (GameObject fadeObject in objectsToFade)
            {
                SetupObjectFaderBehaviour(fadeObject);
            }

            // Setup underlying material
            Initialize();
            UpdateObjectFaderBehaviours();

            DisableObjectFader(false);

            RegisterFaderEvents();
        }

        /// <summary>
        /// Update this instance.
        /// Only update the fader if it specifies so AND if the fader is not actually fading.
        /// </summary>
        void Update()
        {
            bool isCurrentlyFading = fader.FadeState == FadeState.FadingIn ||
                         fader.FadeState == FadeState.FadingOut;

            if (isCurrentlyFading)
                return;

            if (isUpdateEveryFrame)
            {
                LerpFader(fader.FadeValue);
                UpdateObjectFaderBehaviours();
            }
        }

        void OnDestroy()
        {
            UnregisterFaderEvents();
        }

        #endregion

        #region Class functions

        /// <summary>
        /// Starts the fade in.
        /// </summary>
        public void FadeIn()
        {
            FadeIn(fadeInDuration);
        }

        /// <summary>
        /// Starts the fade in process for the given time.
        /// </summary>
        /// <param name="duration">Duration to fade.</param>
        public void FadeIn(float duration)
        {
            EnableObjectFader();
            fader.FadeIn(duration);
            OnFadeInStarted(EventArgs.Empty);
        }

        /// <summary>
        /// Starts the fade out process.
        /// </summary>
        public void FadeOut()
        {
            FadeOut(fadeOutDuration);
        }

        /// <summary>
        /// Starts the fade out process for the given time.
        /// </summary>
        /// <param name="duration">Duration to fade.</param>
        public void FadeOut(float duration)
        {
            EnableObjectFader();
            fader.FadeOut(duration);
            OnFadeOutStarted(EventArgs.Empty);
        }

        /// <summary>
        /// Refreshes the fade object.
        /// </summary>
        public void Refresh()
        {
            if (objectFaderBehaviours == null)
            {
                return;
            }

            Initialize();
            UpdateObjectFaderBehaviours();

            if (fader.FadeState == FadeState.FadedOut)
            {
                DisableObjectFader(false);
            }
            else if (fader.FadeState == FadeState.FadedIn)
            {
                DisableObjectFader(true);
            }
        }

        /// <summary>
        /// Adds the object to fader.
        /// </summary>
        /// <param name="fadeObject">Fade object.</param>
        public void AddObjectToFader(GameObject fadeObject)
        {
            ObjectFaderBehaviour objectFaderBehaviour = SetupObjectFaderBehaviour(fadeObject);

            InitializeObjectFaderBehaviour(objectFaderBehaviour);

            objectsToFade.Add(fadeObject);

            if (fader.FadeState == (objectFaderBehaviour.IsInvertCulling ? FadeState.FadedOut : FadeState.FadedIn) && (!isAlwaysUseCullShader))
            {
                objectFaderBehaviour.EnableDefaultMaterial();
            }
            else
            {
                objectFaderBehaviour.EnableFadeMaterial();
            }

            UpdateObjectFader(objectFaderBehaviour);
        }

        /// <summary>
        /// Removes the object from fader.
        /// </summary>
        /// <param name="fadeObject">Fade object.</param>
        public void RemoveObjectFromFader(GameObject fadeObject)
        {
            ObjectFaderBehaviour objectFaderBehaviour = fadeObject.GetComponent<ObjectFaderBehaviour>();
            if (objectFaderBehaviour != null)
            {
                objectFaderBehaviours.Remove(objectFaderBehaviour);
            }
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Setups the fade behaviour.
        /// A fade behaviour is a MonoBehaviour which handles the individual fade material  and
        /// is added to all Game objects which are to be faded.
        /// </summary>
        /// <returns>The fade behaviour.</returns>
        /// <param name="fadeObject">Fade object.</param>
        private ObjectFaderBehaviour SetupObjectFaderBehaviour(GameObject fadeObject)
        {
            ObjectFaderBehaviour objectFaderBehaviour = fadeObject.GetComponent<ObjectFaderBehaviour>();

            // Create the FadeBehaviour if not done already.
            if (objectFaderBehaviour == null)
            {
                objectFaderBehaviour = fadeObject.AddComponent<ObjectFaderBehaviour>();

                objectFaderBehaviour.IsInvertCulling = isInvertCulling;
                objectFaderBehaviour.IsDisableOnFadedOut = isDisableOnFadedOut;

                objectFaderBehaviour.GlowSize = glowSize;
                objectFaderBehaviour.GlowPower = glowPower;
                objectFaderBehaviour.GlowColor = glowColor;
            }

            objectFaderBehaviours.Add(objectFaderBehaviour);

            return objectFaderBehaviour;
        }

        /// <summary>
        /// Updates the object fader behaviours.
        /// </summary>
        private void UpdateObjectFaderBehaviours()
        {
            foreach (ObjectFaderBehaviour objectFaderBehaviour in objectFaderBehaviours)
            {
                UpdateObjectFader(objectFaderBehaviour);
            }
        }

        /// <summary>
        /// Updates the object fader
        /// </summary>
        /// <param name="fadeBehaviour">Object fader behaviour to update</param>
        private void UpdateObjectFader(ObjectFaderBehaviour fadeBehaviour)
        {
            foreach (Material fadeMaterial in fadeBehaviour.FadeMaterials)
            {
                fadeMaterial.SetInt(InvertCullingProperty, fadeBehaviour.IsInvertCulling ? -1 : 1);
                fadeMaterial.SetFloat(GlowSizeProperty, fadeBehaviour.GlowSize);
                fadeMaterial.SetFloat(GlowPowerProperty, fadeBehaviour.GlowPower);
                fadeMaterial.SetColor(GlowColorProperty, fadeBehaviour.GlowColor);
            }

            UpdateMaterial(fadeBehaviour);
        }

        /// <summary>
        /// Enables the object fader at the beginning of the fading process
        /// </summary>
        private void EnableObjectFader()
        {
            foreach (ObjectFaderBehaviour objectFaderBehaviour in objectFaderBehaviours)
            {
                objectFaderBehaviour.EnableFadeMaterial();
                objectFaderBehaviour.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Disables the object fader behaviours at the end of the fade out or fade in process
        /// </summary>
        /// <param name="isDisableInverted">If set to <c>true</c> disable inverted.</param>
        private void DisableObjectFader(bool isDisableInverted)
        {
            foreach (ObjectFaderBehaviour objectFaderBehaviour in objectFaderBehaviours)
            {
                if (objectFaderBehaviour.IsInvertCulling == isDisableInverted)
                {
                    if (objectFaderBehaviour.IsDisableOnFadedOut)
                    {
                        objectFaderBehaviour.gameObject.SetActive(false);
                    }
                }
                else if (!isAlwaysUseCullShader)
                {
                    objectFaderBehaviour.EnableDefaultMaterial();
                }
            }
        }

        /// <summary>
        /// Register the relevant fade events.
        /// </summary>
        private void RegisterFaderEvents()
        {
            fader.FadeInEvent += new EventHandler<FadeEventArgs>(HandleFadeIn);
            fader.FadeOutEvent += new EventHandler<FadeEventArgs>(HandleFadeOut);
        }

        /// <summary>
        /// Unregister the relevant fade events.
        /// </summary>
        private void UnregisterFaderEvents()
        {
            fader.FadeInEvent -= new EventHandler<FadeEventArgs>(HandleFadeIn);
            fader.FadeOutEvent -= new EventHandler<FadeEventArgs>(HandleFadeOut);
        }

        /// <summary>
        /// Handles the fade in.
        /// </summary>
        /// <param name="sender">The sender which called the event.</param>
        /// <param name="fadeArgs">Includes relevant data for fade in.</param>
        private void HandleFadeIn(object sender, FadeEventArgs fadeArgs)
        {
            LerpFader(fadeArgs.FadeValue);
            UpdateObjectFaderBehaviours();

            if (fadeArgs.FadeState == FadeState.FadedIn)
            {
                // Fade is faded in - disable the fader on the inverted objects
                DisableObjectFader(true);

                OnFadeInEnded(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles the fade out.
        /// </summary>
        /// <param name="sender">The sender which called the event.</param>
        /// <param name="fadeArgs">Includes relevant data for fade out.</param>
        private void HandleFadeOut(object sender, FadeEventArgs fadeArgs)
        {
            LerpFader(fadeArgs.FadeValue);
            UpdateObjectFaderBehaviours();

            if (fadeArgs.FadeState == FadeState.FadedOut)
            {
                // Fade is faded out - disable the fader on the non inverted objects
                DisableObjectFader(false);

                OnFadeOutEnded(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called if fade in process starts.
        /// </summary>
        /// <param name="eventArgs">Event arguments.</param>
        private void OnFadeInStarted(EventArgs eventArgs)
        {
            if (FadeInStartedEvent != null)
            {
                FadeInStartedEvent(this, eventArgs);
            }
        }

        private void OnFadeInEnded(EventArgs eventArgs)
        {
            if (FadeInEndedEvent != null)
            {
                FadeInEndedEvent(this, eventArgs);
            }
        }

        private void OnFadeOutStarted(EventArgs eventArgs)
        {
            if (FadeOutStartedEvent != null)
            {
                FadeOutStartedEvent(this, eventArgs);
            }
        }

        private void OnFadeOutEnded(EventArgs eventArgs)
        {
            if (FadeOutEndedEvent != null)
            {
                FadeOutEndedEvent(this, eventArgs);
            }
        }
        #endregion

        /// <summary>
        /// The fader instance
        /// </summary>
        private Fader fader;

        /// <summary>
        /// Arguments to transfer data to the event handler
        /// </summary>
        private FadeEventArgs fadeArgs;

        /// <summary>
        /// A list of all  <see cref="ObjectFaderBehaviour"/> behaviour instances.
        /// </summary>
        private List<ObjectFaderBehaviour> objectFaderBehaviours;

        /// <summary>
        /// The glow size shader id
        /// </summary>
        private static int? glowSizePropertyId;

        /// <summary>
        /// The glow power shader id
        /// </summary>
        private static int? glowPowerPropertyId;

        /// <summary>
        /// The glow color shader id
        /// </summary>
        private static int? glowColorPropertyId;

        /// <summary>
        /// The invert culling shader id
        /// </summary>
        private static int? invertCullingPropertyId;
    }
}
