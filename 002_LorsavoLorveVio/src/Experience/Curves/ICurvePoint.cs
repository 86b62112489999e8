/*
 * A curve sample with settable position, normal and tangent vectors.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.Curves
{
	public interface ICurvePoint
	{
		Vector3 Position { get; set; }

		Vector3 Normal { get; set; }

		Vector3 Tangent { get; set; }
	}
}
