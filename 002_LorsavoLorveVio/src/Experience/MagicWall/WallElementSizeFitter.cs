/*
 * Scales the object to the cell size of the nearest parent GridLayoutGroup whenever it wakes or is
 * enabled, in edit mode as well as play mode.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.UI;


namespace Lorsavo.LorveVio.Experience.MagicWall
{
    [ExecuteInEditMode]
    public class WallElementSizeFitter : MonoBehaviourWithLogger
    {
        private void Awake()
        {
            UpdateSize();
        }


        private void OnEnable()
        {
            UpdateSize();
        }


        private void UpdateSize()
        {
            var gridLayout = GetComponentInParent<GridLayoutGroup>();
            if (gridLayout != null)
            {
                // Depth reuses the cell width, so a 100 by 80 cell gives scale (100, 80, 100).
                transform.localScale = new Vector3(gridLayout.cellSize.x, gridLayout.cellSize.y, gridLayout.cellSize.x);
            }
        }
    }
}
