// Replacement for the Bézier spline and easing library (BezierSplineComponent, BaseSpline, Ease); own code.
using UnityEngine;

/// <summary>Holds cubic Bézier control points (local space, 3n+1 points: each segment shares its end point).</summary>
public class BezierSplineComponent : MonoBehaviour
{
    public Vector3[] tControlPoints;
    BaseSpline spline;

    /// <summary>Built on first use, and again if tControlPoints is replaced.</summary>
    public BaseSpline Spline
    {
        get
        {
            if (spline == null || spline.tPoints != tControlPoints)
                spline = new BaseSpline(tControlPoints);
            return spline;
        }
    }
}

/// <summary>Chain of cubic Bézier segments, walked by arc length (sampled).</summary>
public class BaseSpline
{
    const int iSamples = 32;
    internal readonly Vector3[] tPoints;
    readonly float[] tLengths;

    public BaseSpline(Vector3[] _tPoints)
    {
        tPoints = _tPoints;
        int iCount = (tPoints.Length - 1) / 3 * iSamples;
        tLengths = new float[iCount + 1];
        for (int i = 1; i <= iCount; ++i)
            tLengths[i] = tLengths[i - 1] + (Sample(i) - Sample(i - 1)).magnitude;
    }

    public float Length { get { return tLengths[tLengths.Length - 1]; } }

    public SplineIterator GetIterator() { return new SplineIterator(this); }

    Vector3 Sample(int _i) { return Point((float)_i / iSamples); }

    /// <summary>Point at _fU segments from the start (segment index + t).</summary>
    Vector3 Point(float _fU)
    {
        int iSeg = Mathf.Min((int)_fU, (tPoints.Length - 1) / 3 - 1);
        float t = _fU - iSeg, s = 1f - t;
        int i = iSeg * 3;
        return tPoints[i] * (s * s * s) + tPoints[i + 1] * (3f * s * s * t) + tPoints[i + 2] * (3f * s * t * t) + tPoints[i + 3] * (t * t * t);
    }

    /// <summary>Local point _fDist along the curve; beyond either end it goes on along the end direction.</summary>
    Vector3 PointAt(float _fDist)
    {
        int iLast = tLengths.Length - 1;
        if (_fDist <= 0f)
            return Sample(0) + (Sample(0) - Sample(1)).normalized * -_fDist;
        if (_fDist >= Length)
            return Sample(iLast) + (Sample(iLast) - Sample(iLast - 1)).normalized * (_fDist - Length);
        int iLow = 0, iHigh = iLast;
        while (iHigh - iLow > 1)
        {
            int iMid = (iLow + iHigh) / 2;
            if (tLengths[iMid] <= _fDist) iLow = iMid; else iHigh = iMid;
        }
        float fPart = (_fDist - tLengths[iLow]) / (tLengths[iHigh] - tLengths[iLow]);
        return Point((iLow + fPart) / iSamples);
    }

    /// <summary>A position on the spline, set in metres from its start.</summary>
    public class SplineIterator
    {
        readonly BaseSpline spline;
        Transform trsf;
        float fOffset;

        public SplineIterator(BaseSpline _spline) { spline = _spline; }

        public void SetTransform(Transform _trsf) { trsf = _trsf; }

        public void SetOffset(float _fMetres) { fOffset = _fMetres; }

        /// <summary>World position (through the transform when one is set).</summary>
        public Vector3 GetPosition()
        {
            Vector3 vLocal = spline.PointAt(fOffset);
            return trsf != null ? trsf.TransformPoint(vLocal) : vLocal;
        }
    }
}

public static class Ease
{
    public enum Easing { Linear }

    /// <summary>start + (end - start) * t; t is not clamped, so Linear extrapolates.</summary>
    public static float EaseByType(Easing type, float start, float end, float t)
    {
        return start + (end - start) * t;
    }
}
