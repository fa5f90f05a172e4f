// Stand-in for the SplineMaker component shipped with the TubeRenderer asset (global namespace):
// samples a Catmull-Rom spline through the anchor points (pointsPerSegment points per segment plus
// the last anchor) and sends the points through onUpdated in the Update after the anchors change.
using UnityEngine;
using UnityEngine.Events;

public class SplineMaker : MonoBehaviour
{
    public class SplineUpdatedEvent : UnityEvent<Vector3[]>
    {
    }

    Vector3[] _anchorPoints = new Vector3[0];
    bool _dirty = true;

    public int pointsPerSegment = 16;

    public SplineUpdatedEvent onUpdated = new SplineUpdatedEvent();

    public Vector3[] anchorPoints
    {
        get => _anchorPoints;
        set { _anchorPoints = value ?? new Vector3[0]; _dirty = true; }
    }

    /// <summary>The points of the last built spline.</summary>
    public Vector3[] splinePoints { get; private set; } = new Vector3[0];

    void Update()
    {
        if (!_dirty)
            return;
        _dirty = false;
        splinePoints = Sample(_anchorPoints, Mathf.Max(1, pointsPerSegment));
        onUpdated.Invoke(splinePoints);
    }

    static Vector3[] Sample(Vector3[] anchors, int perSegment)
    {
        if (anchors.Length < 2)
            return (Vector3[])anchors.Clone();

        var result = new Vector3[(anchors.Length - 1) * perSegment + 1];
        int n = 0;
        for (int i = 0; i < anchors.Length - 1; i++)
        {
            Vector3 p0 = anchors[Mathf.Max(i - 1, 0)];
            Vector3 p1 = anchors[i];
            Vector3 p2 = anchors[i + 1];
            Vector3 p3 = anchors[Mathf.Min(i + 2, anchors.Length - 1)];
            for (int j = 0; j < perSegment; j++)
            {
                float t = (float)j / perSegment;
                float t2 = t * t;
                float t3 = t2 * t;
                result[n++] = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
            }
        }
        result[n] = anchors[anchors.Length - 1];
        return result;
    }
}
