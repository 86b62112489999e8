using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// The projection transition of a scene layer.
    /// </summary>
    public class ProjectionTransition : MonoBehaviour
    {
    }
}
