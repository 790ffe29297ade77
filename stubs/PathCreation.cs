// Stand-in for the PathCreation package: a small working path through its points in order (world positions), with
// the members the scripts call. The path is not edited at run time, so pathUpdated never fires.
#pragma warning disable CS0067
using System;
using UnityEngine;

namespace PathCreation;

public enum EndOfPathInstruction { Loop, Reverse, Stop }

public class PathCreator : MonoBehaviour
{
    public Vector3[] points;
    public event Action pathUpdated;
    private VertexPath vertexPath;
    public VertexPath path => vertexPath ??= new VertexPath(points);
}

public class VertexPath
{
    private readonly Vector3[] points;
    private readonly float[] distances;
    public readonly float length;

    public VertexPath(Vector3[] points)
    {
        this.points = points;
        distances = new float[points.Length];
        for (int i = 1; i < points.Length; i++) distances[i] = distances[i - 1] + Vector3.Distance(points[i - 1], points[i]);
        length = distances[points.Length - 1];
    }

    public Vector3 GetPointAtDistance(float distance, EndOfPathInstruction end = EndOfPathInstruction.Loop)
    {
        int i = Segment(ref distance, end);
        return Vector3.Lerp(points[i], points[i + 1], (distance - distances[i]) / (distances[i + 1] - distances[i]));
    }

    // Facing along the path.
    public Quaternion GetRotationAtDistance(float distance, EndOfPathInstruction end = EndOfPathInstruction.Loop)
    {
        int i = Segment(ref distance, end);
        return Quaternion.LookRotation(points[i + 1] - points[i]);
    }

    public float GetClosestDistanceAlongPath(Vector3 point)
    {
        float closest = 0, nearest = float.MaxValue;
        for (int i = 0; i + 1 < points.Length; i++)
        {
            Vector3 segment = points[i + 1] - points[i];
            float t = Mathf.Clamp01(Vector3.Dot(point - points[i], segment) / Vector3.Dot(segment, segment));
            float gap = Vector3.Distance(points[i] + segment * t, point);
            if (gap < nearest) (nearest, closest) = (gap, distances[i] + t * segment.magnitude);
        }
        return closest;
    }

    // Stop holds at the ends, Loop starts again, Reverse goes back and forth; returns the segment the distance is on.
    private int Segment(ref float distance, EndOfPathInstruction end)
    {
        if (end == EndOfPathInstruction.Stop) distance = Math.Clamp(distance, 0, length);
        else if (end == EndOfPathInstruction.Loop) distance = (distance % length + length) % length;
        else distance = length - Math.Abs((distance % (2 * length) + 2 * length) % (2 * length) - length);
        int i = 0;
        while (i < points.Length - 2 && distance > distances[i + 1]) i++;
        return i;
    }
}
