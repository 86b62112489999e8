/*
 * Holds the alignment window's snap and sensitivity settings as live UI controls and reports edits
 * through OptionsChangedEvent. The public properties read the toggles and parse the input fields
 * on every access, so nothing is cached. Text that does not parse falls back to 0 for snap values
 * and 1 for sensitivity values. While the component is enabled, toggle and input changes raise the
 * event. Each sensitivity slider writes its value into the input fields, which are what the
 * properties read.
 */
using System;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.Settings
{
    /// <summary>
    /// Listeners must re-read the properties when OptionsChangedEvent fires, because the event
    /// carries no values.
    /// </summary>
    public class TrackerAlignmentOptions : MonoBehaviourWithLogger
    {
        [SerializeField]
        private Toggle pauseTrackerToggle;

        [SerializeField]
        private Toggle sensitivityToggle;

        [SerializeField]
        private InputField sensitivityTranslateInput;

        [SerializeField]
        private InputField sensitivityRotateInput;

        [SerializeField]
        private InputField sensitivityScaleInput;

        [SerializeField]
        private Slider sensitivityTranslateSlider;

        [SerializeField]
        private Slider sensitivityRotateSlider;

        [SerializeField]
        private Slider sensitivityScaleSlider;

        [SerializeField]
        private Toggle snapToggle;

        [SerializeField]
        private InputField snapTranslateInput;

        [SerializeField]
        private InputField snapRotateInput;

        [SerializeField]
        private InputField snapScaleInput;

        /// <summary>
        /// Raised with no arguments by every toggle and input handler, for snap and sensitivity
        /// changes alike. Subscribers pull the current values from the properties.
        /// </summary>
        public event Action OptionsChangedEvent;

        #region public properties

        public bool IsPauseTrackerForGizmo
        {
            get
            {
                return pauseTrackerToggle.isOn;
            }
        }

        public bool IsSnapToDistance
        {
            get
            {
                return snapToggle.isOn;
            }
        }

        /// <summary>
        /// Snap distances default to 0 when the field text is empty or not a number; for example,
        /// "abc" yields 0.
        /// </summary>
        public float SnapTranslateDistance
        {
            get
            {
                return GetFloat(snapTranslateInput, 0);
            }
        }

        public float SnapRotateDistance
        {
            get
            {
                return GetFloat(snapRotateInput, 0);
            }
        }

        public float SnapScaleDistance
        {
            get
            {
                return GetFloat(snapScaleInput, 0);
            }
        }

        public bool IsSensitivity
        {
            get
            {
                return sensitivityToggle.isOn;
            }
        }

        /// <summary>
        /// Sensitivity defaults to 1 on text that does not parse, so an empty field still gives a
        /// usable value.
        /// </summary>
        public float SensitivityTranslate
        {
            get
            {
                return GetFloat(sensitivityTranslateInput, 1);
            }
        }

        public float SensitivityRotate
        {
            get
            {
                return GetFloat(sensitivityRotateInput, 1);
            }
        }

        public float SensitivityScale
        {
            get
            {
                return GetFloat(sensitivityScaleInput, 1);
            }
        }

        #endregion

        #region Unity

        /// <summary>
        /// The sliders are set from the parsed input fields before the slider listeners are
        /// attached. This way the initial sync does not call HandleSensitivitySliderChanged and
        /// overwrite the fields with slider-formatted text. Snap fields report only on onEndEdit,
        /// while sensitivity fields report on every change through onValueChanged.
        /// </summary>
        private void OnEnable()
        {
            sensitivityTranslateSlider.value = SensitivityTranslate;
            sensitivityRotateSlider.value = SensitivityRotate;
            sensitivityScaleSlider.value = SensitivityScale;

            snapToggle.onValueChanged.AddListener(HandleSnapToggleChanged);
            snapTranslateInput.onEndEdit.AddListener(HandleSnapInputChanged);
            snapRotateInput.onEndEdit.AddListener(HandleSnapInputChanged);
            snapScaleInput.onEndEdit.AddListener(HandleSnapInputChanged);

            sensitivityToggle.onValueChanged.AddListener(HandleSensitivityToggleChanged);
            sensitivityTranslateInput.onValueChanged.AddListener(HandleSensitivityInputChanged);
            sensitivityRotateInput.onValueChanged.AddListener(HandleSensitivityInputChanged);
            sensitivityScaleInput.onValueChanged.AddListener(HandleSensitivityInputChanged);
            
            sensitivityTranslateSlider.onValueChanged.AddListener(HandleSensitivitySliderChanged);
            sensitivityRotateSlider.onValueChanged.AddListener(HandleSensitivitySliderChanged);
            sensitivityScaleSlider.onValueChanged.AddListener(HandleSensitivitySliderChanged);
        }

        /// <summary>
        /// Removes exactly the listeners added in OnEnable, so re-enabling does not register them
        /// twice.
        /// </summary>
        private void OnDisable()
        {
            snapToggle.onValueChanged.RemoveListener(HandleSnapToggleChanged);
            snapTranslateInput.onEndEdit.RemoveListener(HandleSnapInputChanged);
            snapRotateInput.onEndEdit.RemoveListener(HandleSnapInputChanged);
            snapScaleInput.onEndEdit.RemoveListener(HandleSnapInputChanged);

            sensitivityToggle.onValueChanged.RemoveListener(HandleSensitivityToggleChanged);
            sensitivityTranslateInput.onValueChanged.RemoveListener(HandleSensitivityInputChanged);
            sensitivityRotateInput.onValueChanged.RemoveListener(HandleSensitivityInputChanged);
            sensitivityScaleInput.onValueChanged.RemoveListener(HandleSensitivityInputChanged);

            sensitivityTranslateSlider.onValueChanged.RemoveListener(HandleSensitivitySliderChanged);
            sensitivityRotateSlider.onValueChanged.RemoveListener(HandleSensitivitySliderChanged);
            sensitivityScaleSlider.onValueChanged.RemoveListener(HandleSensitivitySliderChanged);
        }

        #endregion

        #region UI Event Handler

        private void HandleSnapToggleChanged(bool isOn)
        {
            OnSnapOptionsChanged();
        }

        private void HandleSnapInputChanged(string input)
        {
            OnSnapOptionsChanged();
        }

        private void HandleSensitivityToggleChanged(bool isOn)
        {
            OnSnapOptionsChanged();
        }

        private void HandleSensitivityInputChanged(string input)
        {
            OnSnapOptionsChanged();
        }

        /// <summary>
        /// Moving any one slider rewrites all three input fields from their own sliders, not just
        /// the matching field; the value argument is not used. Setting InputField.text fires
        /// onValueChanged, so this reaches HandleSensitivityInputChanged and raises
        /// OptionsChangedEvent.
        /// </summary>
        private void HandleSensitivitySliderChanged(float value)
        {
            sensitivityTranslateInput.text = sensitivityTranslateSlider.value.ToString();
            sensitivityRotateInput.text = sensitivityRotateSlider.value.ToString();
            sensitivityScaleInput.text = sensitivityScaleSlider.value.ToString();
        }

        #endregion

        #region private methods

        /// <summary>
        /// float.TryParse uses the current culture, the same culture float.ToString uses in
        /// HandleSensitivitySliderChanged, so slider-written text parses back. For example, "2.5"
        /// under a dot-separator culture gives 2.5, and "" gives defaultValue.
        /// </summary>
        private float GetFloat(InputField inputField, float defaultValue)
        {
            float value;
            if (!float.TryParse(inputField.text, out value))
            {
                value = defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so a subscriber removed in between
        /// cannot cause a null invocation.
        /// </summary>
        private void OnSnapOptionsChanged()
        {
            var changed = OptionsChangedEvent;
            if (changed != null)
            {
                changed();
            }
        }

        #endregion
    }
}
