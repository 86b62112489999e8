/*
 * Samples a curve into evenly spaced points along each segment and hands them to the
 * LineRendererEx with the configured widths. It does this once in Start, which also runs in the
 * editor.
 */
using Lorsavo.LorveVio.Experience.Curves;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(LineRendererEx))]
public class LineRendererCurve : AbstractCurveBehaviour<CurvePoint, BasicControlPoint>
{
    private LineRendererEx lineRenderer;
    private Renderer renderer;
    [SerializeField]
    private float startWidth = 1f;
    [SerializeField]
    private float endWidth = 1f;
    [SerializeField]
    private int segmentResolution = 10;
    [SerializeField]
    private int inverseOffset = 1;
    [SerializeField]
    private float interval = 1f;

    private void Start()
    {
        Curve<CurvePoint> curve = Curve;
        int segmentCount = curve.SegmentCount;
        if (segmentCount <= 0)
        {
            return;
        }
        segmentResolution = Mathf.Max(segmentResolution, 2);
        // Adjacent segments share an end point, so it is stored once: 10 samples over 3 segments
        // give 9 * 3 + 1 = 28 positions.
        Vector3[] positions = new Vector3[(segmentResolution - 1) * segmentCount + 1];
        int index = 0;
        for (int i = 0; i < segmentCount; i++)
        {
            // The segment length is split into segmentResolution - 1 steps, so 10 samples span 9
            // equal steps; the minimum of 2 keeps this from dividing by zero.
            float stepSize = curve.SegmentLength(i) / (segmentResolution - 1);
            ICurveEnumerator<CurvePoint> enumerator = curve.GetEnumerator(i);
            int j = 0;
            // Later segments skip their first point, already written as the previous segment's
            // last, by advancing one step and starting at j = 1.
            if (i > 0)
            {
                j++;
                enumerator.MoveNext(stepSize);
            }
            for (; j < segmentResolution; j++)
            {
                positions[index++] = enumerator.Current.Position;
                enumerator.MoveNext(stepSize);
            }
        }
        if (lineRenderer == null)
        {
            lineRenderer = GetComponent<LineRendererEx>();
        }
        if (lineRenderer != null)
        {
            lineRenderer.SetPositions(positions);
            lineRenderer.SetWidth(startWidth, endWidth);
        }
    }


    protected override CurvePoint Summation(CurvePoint a, CurvePoint b)
    {
        return CurvePoint.Sum(a, b);
    }

    protected override CurvePoint Multiplication(float scalar, CurvePoint b)
    {
        return CurvePoint.Scalar(scalar, b);
    }
}
