/*
 * Tracks which wall element is shown and drives the wall menu along with it. ShowWallElement
 * stores the element and shows the menu, and HideWallElement clears it and hides the menu. The
 * five rotate methods pass each request on to the stored element. While no element is stored,
 * before any ShowWallElement or after HideWallElement, the rotate calls do nothing.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;


namespace Lorsavo.LorveVio.Experience.MagicWall
{
    /// <summary>
    /// The wall of cube elements: keeps the element in focus, shows its menu while one is shown and
    /// hands the menu's rotations on to it.
    /// </summary>
    public class MagicWallCtrl : MonoBehaviourWithLogger
    {
        [SerializeField]
        private WallMenu wallMenu;

        /// <summary>
        /// Set by ShowWallElement and null after HideWallElement; showing another element simply
        /// replaces it and calls ShowMenu again.
        /// </summary>
        private WallElement currentWallElement;


        public void ShowWallElement(WallElement wallElement)
        {
            this.currentWallElement = wallElement;
            this.wallMenu.ShowMenu();
        }


        public void HideWallElement()
        {
            this.currentWallElement = null;
            this.wallMenu.HideMenu();
        }


        public void RotateToFrontFace()
        {
            // With no element shown, a rotation from the menu is ignored here rather than
            // throwing.
            if (this.currentWallElement != null)
            {
                this.currentWallElement.RotateToFrontFace();
            }
        }


        public void RotateToLeftFace()
        {
            if (this.currentWallElement != null)
            {
                this.currentWallElement.RotateToLeftFace();
            }
        }


        public void RotateToRightFace()
        {
            if (this.currentWallElement != null)
            {
                this.currentWallElement.RotateToRightFace();
            }
        }


        public void RotateToTopFace()
        {
            if (this.currentWallElement != null)
            {
                this.currentWallElement.RotateToTopFace();
            }
        }


        public void RotateToBottomFace()
        {
            if (this.currentWallElement != null)
            {
                this.currentWallElement.RotateToBottomFace();
            }
        }
    }
}
