using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// The camera zoom of a scene layer.
    /// </summary>
    public class CameraZoomBehaviour : MonoBehaviour
    {
    }
}
