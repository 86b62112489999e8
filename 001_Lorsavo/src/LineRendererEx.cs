/*
 * Hands points and widths to the LineRenderer on the same object.
 */
using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add a LineRenderer alongside this component, so the GetComponent
/// calls below find one.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class LineRendererEx : MonoBehaviour
{
    public void SetPositions(Vector3[] positions)
    {
        var lineRenderer = GetComponent<LineRenderer>();
        // The point count is matched to the array so that points from an earlier, longer line do
        // not remain.
        lineRenderer.positionCount = positions.Length;
        lineRenderer.SetPositions(positions);
    }

    public void SetWidth(float startWidth, float endWidth)
    {
        var lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.startWidth = startWidth;
        lineRenderer.endWidth = endWidth;
    }
}
