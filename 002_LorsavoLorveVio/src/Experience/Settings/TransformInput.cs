/*
 * Binds seven input fields to a position, an Euler rotation and a uniform scale; the field text is
 * the only storage, parsed on every read and formatted on every write. When the user finishes
 * editing a field, the listeners added in OnEnable call the matching Handle method, which calls an
 * On method that re-reads every field of that group and raises one event with the whole vector or
 * scale. Reset writes the defaults and then raises all three events itself.
 */
using System;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.Settings
{
    public class TransformInput : MonoBehaviourWithLogger
    {
        /// <summary>
        /// Each field must be assigned in the Inspector, because OnEnable and the properties use
        /// them without null checks.
        /// </summary>
        [SerializeField] private InputField inputPositionX;
        [SerializeField] private InputField inputPositionY;
        [SerializeField] private InputField inputPositionZ;
        [SerializeField] private InputField inputRotationX;
        [SerializeField] private InputField inputRotationY;
        [SerializeField] private InputField inputRotationZ;
        [SerializeField] private InputField inputScale;

        public event Action<Vector3> PositionChangedEvent;

        public event Action<Vector3> RotationChangedEvent;

        public event Action<float> ScaleChangedEvent;

        public Vector3 Position
        {
            get
            {
                var position = Vector3.zero;
                // A field that does not parse leaves its component at 0, because TryParse writes 0
                // to its out argument on failure; an empty Y field yields (x, 0, z).
                float.TryParse(inputPositionX.text, out position.x);
                float.TryParse(inputPositionY.text, out position.y);
                float.TryParse(inputPositionZ.text, out position.z);
                return position;
            }
            set
            {
                inputPositionX.text = FormatNumber(value.x);
                inputPositionY.text = FormatNumber(value.y);
                inputPositionZ.text = FormatNumber(value.z);
            }
        }

        public Vector3 EulerAngles
        {
            get
            {
                var angles = Vector3.zero;
                float.TryParse(inputRotationX.text, out angles.x);
                float.TryParse(inputRotationY.text, out angles.y);
                float.TryParse(inputRotationZ.text, out angles.z);
                return angles;
            }
            set
            {
                inputRotationX.text = FormatNumber(value.x);
                inputRotationY.text = FormatNumber(value.y);
                inputRotationZ.text = FormatNumber(value.z);
            }
        }

        public float Scale
        {
            get
            {
                var scale = 1f;
                // TryParse has already set scale to 0 when this fails, so the fallback restores 1
                // and an empty or invalid field means unscaled rather than collapsed.
                if (!float.TryParse(inputScale.text, out scale))
                {
                    scale = 1f;
                }
                return scale;
            }
            set
            {
                inputScale.text = FormatNumber(value);
            }
        }

        public void Reset()
        {
            Position = Vector3.zero;
            EulerAngles = Vector3.zero;
            Scale = 1f;
            // Fire all events
            OnPositionChanged();
            OnRotationChanged();
            OnScaleChanged();
        }

        /// <summary>
        /// The edited text is ignored; all three axis fields are read again, so listeners get a
        /// complete vector even when only one axis changed.
        /// </summary>
        public void HandlePositionChanged(string valueAsString)
        {
            OnPositionChanged();
        }

        public void HandleRotationChanged(string valueAsString)
        {
            OnRotationChanged();
        }

        public void HandleScaleChanged(string valueAsString)
        {
            OnScaleChanged();
        }

        private void OnEnable()
        {
            // Paired with OnDisable, so a disabled component raises no events and enabling it
            // again does not add duplicate listeners.
            inputPositionX.onEndEdit.AddListener(HandlePositionChanged);
            inputPositionY.onEndEdit.AddListener(HandlePositionChanged);
            inputPositionZ.onEndEdit.AddListener(HandlePositionChanged);
            inputRotationX.onEndEdit.AddListener(HandleRotationChanged);
            inputRotationY.onEndEdit.AddListener(HandleRotationChanged);
            inputRotationZ.onEndEdit.AddListener(HandleRotationChanged);
            inputScale.onEndEdit.AddListener(HandleScaleChanged);
        }

        private void OnDisable()
        {
            inputPositionX.onEndEdit.RemoveListener(HandlePositionChanged);
            inputPositionY.onEndEdit.RemoveListener(HandlePositionChanged);
            inputPositionZ.onEndEdit.RemoveListener(HandlePositionChanged);
            inputRotationX.onEndEdit.RemoveListener(HandleRotationChanged);
            inputRotationY.onEndEdit.RemoveListener(HandleRotationChanged);
            inputRotationZ.onEndEdit.RemoveListener(HandleRotationChanged);
            inputScale.onEndEdit.RemoveListener(HandleScaleChanged);
        }

        private void OnPositionChanged()
        {
            var handler = PositionChangedEvent;
            if (handler != null) handler(Position);
        }

        private void OnRotationChanged()
        {
            var handler = RotationChangedEvent;
            if (handler != null) handler(EulerAngles);
        }

        private void OnScaleChanged()
        {
            var handler = ScaleChangedEvent;
            if (handler != null) handler(Scale);
        }

        private string FormatNumber(float value)
        {
            // Keeps two to five decimals: 1.5 becomes "1.50" and 0.1234567 becomes "0.12346". This
            // and TryParse both use the current culture, so the text round-trips under the same
            // culture.
            return value.ToString("0.00###");
        }
    }
}
