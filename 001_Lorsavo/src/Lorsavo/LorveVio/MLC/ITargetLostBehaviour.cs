using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    public interface ITargetLostBehaviour
    {
        /// <summary> 
        /// Get Target lost camera.
        /// </summary>
        Camera TargetLostCamera { get; }

        /// <summary> 
        /// get game object.
        /// </summary>
        GameObject GameObject { get; }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Shows the target lost.
        /// </summary>
        void ShowTargetLost();

        /// <summary>
        /// If targetLostPath is valid, initialize the specific target lost image and set it enable
        /// </summary>
        /// <param name="targetLostPath"></param>
        void InitTargetLostImage(string targetLostPath);

        /// <summary>
        /// Hides the target lost.
        /// </summary>
        void HideTargetLost();
    }
}
