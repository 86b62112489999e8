/*
 * Sets up a hotspot on a wall tile: it can take its size from the parent tile's cube, and once a
 * FocusManager appears it assigns the focus camera to its child canvas.
 */
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Experience.FocusManagement;
using UnityEngine;


namespace Lorsavo.LorveVio.Experience.MagicWall
{
    public class WallHotspot : MonoBehaviourWithLogger
    {
        [Inject]
        protected MatchMaker matchMaker;

        [SerializeField]
        private bool isSetSizeFromCube;
        [SerializeField]
        private float scaleFactor = 1.0f;

        private void Awake()
        {
            Log.Debug("WallHotspot: " + name);
            IoCContainer.Instance.BuildUp(this);

            if (isSetSizeFromCube)
            {
                var wallElement = GetComponentInParent<WallElement>();
                // Uniform scale; CubeSize 0.5 and scaleFactor 2 give (1, 1, 1). CubeSize is set in
                // WallElement.Awake, so that Awake must already have run.
                float size = wallElement.CubeSize * scaleFactor;
                transform.localScale = new Vector3(size, size, size);
            }

            matchMaker.AddModuleChecker<FocusManager>(HandleFocusManagerAppeared);
        }


        private void HandleFocusManagerAppeared(object sender, MatchMakerArgs matchMakerArgs)
        {
            var focusManager = (FocusManager)matchMakerArgs.Object;

            // GetComponentInChildren checks this object first, then its children, and returns the
            // first active Canvas found.
            var canvas = GetComponentInChildren<Canvas>();
            canvas.worldCamera = focusManager.FocusCamera;
        }
    }
}
