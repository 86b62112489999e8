using UnityEngine;

namespace Lorsavo.LorveVio.MLC
{
    /// <summary>
    /// Interface for constructing the panorama VR model from the MLA model.
    /// </summary>
    public interface IPanorama
    {
        /// <summary>
        /// Gets the height of the cylinder.
        /// </summary>
        /// <value>
        /// The height of the cylinder.
        /// </value>
        float Height { get; }

        /// <summary>
        /// Gets the radius of the cylinder.
        /// </summary>
        /// <value>
        /// The radius of the cylinder.
        /// </value>
        float Radius { get; }

        /// <summary>
        /// Gets the rotation around Y axis .
        /// </summary>
        /// <value>
        /// The y rotation.
        /// </value>
        float Rotation { get; }

        /// <summary>
        /// Gets the horizontal range.
        /// </summary>
        /// <value>
        /// The horizontal range.
        /// </value>
        Vector2 HorizontalRange { get; }
    }
}
