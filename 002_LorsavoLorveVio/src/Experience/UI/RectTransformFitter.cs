/*
 * Keeps this object's RectTransform size equal to the size of a target UIBehaviourListener. It
 * copies the size once on enable and again each time the target reports a dimension change, and it
 * listens only between OnEnable and OnDisable.
 */
using UnityEngine;


namespace Lorsavo.LorveVio.Experience.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformFitter : MonoBehaviour
    {
        [SerializeField]
        private UIBehaviourListener targetBehaviour;

        private RectTransform rectTransform;


        private void OnEnable()
        {
            UpdateSize(this.targetBehaviour.RectTransform.sizeDelta);

            this.targetBehaviour.DimensionChangeEvent += HandleDimensionChange;
        }


        private void OnDisable()
        {
            this.targetBehaviour.DimensionChangeEvent -= HandleDimensionChange;
        }


        private void HandleDimensionChange(object sender, UIBehaviourEventArgs eventArgs)
        {
            UpdateSize(eventArgs.Dimension);
        }


        private void UpdateSize(Vector2 sizeDelta)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }

            // Cached on first use.
            if (this.rectTransform == null)
            {
                this.rectTransform = GetComponent<RectTransform>();
            }

            this.rectTransform.sizeDelta = sizeDelta;
        }
    }
}
