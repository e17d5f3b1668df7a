/*
 * Holds a cubic Bezier curve as two endpoints and two control points, and returns the point at a
 * given parameter. The two-point constructor makes a straight segment: it copies the endpoints
 * into the control points and sets a flag so lerp takes the plain linear path.
 */
using UnityEngine;

public class CubicBezier
{
    public Vector2 p1, p2;
    public Vector2 cp1, cp2;
    public bool isActuallyALine;

    /// <summary>
    /// Class for traversing a bezier curve, given 2 points and 2 control points.
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <param name="cp1"></param>
    /// <param name="cp2"></param>
    public CubicBezier(Vector2 p1, Vector2 p2, Vector2 cp1, Vector2 cp2)
    {
        this.p1 = p1;
        this.p2 = p2;
        this.cp1 = cp1;
        this.cp2 = cp2;
    }
    
    // Constructor overload for bezier lines that don't have control points.
    public CubicBezier(Vector2 p1, Vector2 p2)
    {
        this.p1 = p1;
        this.p2 = p2;
        cp1 = p1;
        cp2 = p2;
        // Because the flag is set, lerp skips the three-level blend; for example, p1=(0,0) and
        // p2=(4,2) at 0.5 give (2,1).
        isActuallyALine = true;
    }

    private Vector2 lerpLine(float distance)
    {
        return new Vector2(p1.x + (p2.x - p1.x) * distance,
                           p1.y + (p2.y - p1.y) * distance);
    }

    /// <summary>
    /// These scratch values are static, so every instance and every call writes the same fields.
    /// </summary>
    private static float _tmpPntA1x = 0;
    private static float _tmpPntA1y = 0;
    private static float _tmpPntA2x = 0;
    private static float _tmpPntA2y = 0;
    private static float _tmpPntA3x = 0;
    private static float _tmpPntA3y = 0;
    private static float _tmpPntB1x = 0;
    private static float _tmpPntB1y = 0;
    private static float _tmpPntB2x = 0;
    private static float _tmpPntB2y = 0;
    private static float _tmpPntC1x = 0;
    private static float _tmpPntC1y = 0;
    /// <summary>
    /// Evaluates by repeated linear interpolation: the three control-polygon edges, then the two
    /// segments between those points, then the final point. Distance is not clamped, so values
    /// outside 0..1 extrapolate. For example, p1=(0,0), cp1=(0,1), cp2=(1,1), p2=(1,0) at 0.5 give
    /// A=(0,0.5),(0.5,1),(1,0.5), then B=(0.25,0.75),(0.75,0.75), then C=(0.5,0.75).
    /// </summary>
    public Vector2 lerp(float distance)
    {
        if (isActuallyALine)
            return lerpLine(distance);
        _tmpPntA1x = p1.x + (cp1.x - p1.x) * distance;
        _tmpPntA1y = p1.y + (cp1.y - p1.y) * distance;
        _tmpPntA2x = cp1.x + (cp2.x - cp1.x) * distance;
        _tmpPntA2y = cp1.y + (cp2.y - cp1.y) * distance;
        _tmpPntA3x = cp2.x + (p2.x - cp2.x) * distance;
        _tmpPntA3y = cp2.y + (p2.y - cp2.y) * distance;

        _tmpPntB1x = _tmpPntA1x + (_tmpPntA2x - _tmpPntA1x) * distance;
        _tmpPntB1y = _tmpPntA1y + (_tmpPntA2y - _tmpPntA1y) * distance;
        _tmpPntB2x = _tmpPntA2x + (_tmpPntA3x - _tmpPntA2x) * distance;
        _tmpPntB2y = _tmpPntA2y + (_tmpPntA3y - _tmpPntA2y) * distance;

        _tmpPntC1x = _tmpPntB1x + (_tmpPntB2x - _tmpPntB1x) * distance;
        _tmpPntC1y = _tmpPntB1y + (_tmpPntB2y - _tmpPntB1y) * distance;
        
        return new Vector2(_tmpPntC1x, _tmpPntC1y);
    }
}
