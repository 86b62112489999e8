/*
 * Connects five on-screen buttons to the MagicWallCtrl rotation commands and fades the button
 * group in or out on request. Listeners are attached in OnEnable and detached with the same method
 * groups in OnDisable, so repeated enable cycles do not stack duplicate handlers. ShowMenu and
 * HideMenu rely on Awake having fetched the required ButtonGroupFader.
 */
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.UI;
using UnityEngine;
using UnityEngine.UI;


namespace Lorsavo.LorveVio.Experience.MagicWall
{
    [RequireComponent(typeof(ButtonGroupFader))]
    public class WallMenu : MonoBehaviourWithLogger
    {
        [SerializeField]
        private MagicWallCtrl magicWallCtrl;

        [SerializeField]
        private Button frontButton;

        [SerializeField]
        private Button leftButton;

        [SerializeField]
        private Button rightButton;

        [SerializeField]
        private Button topButton;

        [SerializeField]
        private Button bottomButton;

        private ButtonGroupFader groupFader;

        public void ShowMenu()
        {
            this.groupFader.FadeIn();
        }


        public void HideMenu()
        {
            this.groupFader.FadeOut();
        }


        private void Awake()
        {
            this.groupFader = GetComponent<ButtonGroupFader>();
        }


        private void OnEnable()
        {
            this.frontButton.onClick.AddListener(this.magicWallCtrl.RotateToFrontFace);
            this.leftButton.onClick.AddListener(this.magicWallCtrl.RotateToLeftFace);
            this.rightButton.onClick.AddListener(this.magicWallCtrl.RotateToRightFace);
            this.topButton.onClick.AddListener(this.magicWallCtrl.RotateToTopFace);
            this.bottomButton.onClick.AddListener(this.magicWallCtrl.RotateToBottomFace);
        }


        private void OnDisable()
        {
            // RemoveListener finds each listener because delegates built from the same method and
            // target compare equal.
            this.frontButton.onClick.RemoveListener(this.magicWallCtrl.RotateToFrontFace);
            this.leftButton.onClick.RemoveListener(this.magicWallCtrl.RotateToLeftFace);
            this.rightButton.onClick.RemoveListener(this.magicWallCtrl.RotateToRightFace);
            this.topButton.onClick.RemoveListener(this.magicWallCtrl.RotateToTopFace);
            this.bottomButton.onClick.RemoveListener(this.magicWallCtrl.RotateToBottomFace);
        }
    }
}
