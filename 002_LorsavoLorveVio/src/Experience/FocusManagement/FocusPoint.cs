using UnityEngine;

namespace Lorsavo.LorveVio.Experience.FocusManagement
{
    /// <summary>
    /// A point the focus camera can move to: the camera takes the position and rotation of this
    /// object's transform.
    /// </summary>
    public class FocusPoint : MonoBehaviour
    {
    }
}
