/*
 * Keeps a grid layout's start axis matched to the screen's shape. Awake records the screen size
 * and sets the axis, and Update does the same again only when the width or height changes.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.MLC.Authorization
{
    public class LoginOrientationSwitch : MonoBehaviourWithLogger
    {
        [SerializeField]
        private GridLayoutGroup gridLayoutGroup;

        private Vector2 currentScreenSize;


        void Awake()
        {
            UpdateCurrentOrientation();
        }



        void Update()
        {
            if (currentScreenSize.x != Screen.width || currentScreenSize.y != Screen.height)
            {
                UpdateCurrentOrientation();
            }
        }



        void UpdateCurrentOrientation()
        {
            currentScreenSize = new Vector2(Screen.width, Screen.height);
            // A screen wider than it is tall uses Horizontal; a square or portrait screen such as
            // 1080x1920 uses Vertical.
            gridLayoutGroup.startAxis = currentScreenSize.x > currentScreenSize.y ? GridLayoutGroup.Axis.Horizontal : GridLayoutGroup.Axis.Vertical;
        }
    }
}
