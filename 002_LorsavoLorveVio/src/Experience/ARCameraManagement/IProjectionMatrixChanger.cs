using UnityEngine;

namespace Lorsavo.LorveVio.Experience.ARCameraManagement
{
    /// <summary>
    /// A source of a projection matrix that the <see cref="ProjectionMatrixManager"/> multiplies into
    /// its camera, in the order of the priorities (lowest first).
    /// </summary>
    public interface IProjectionMatrixChanger
    {
        Matrix4x4 GetProjectionMatrix();

        int GetPriority();
    }
}
