/*
 * Finds where two infinite lines meet, each given by two points, using the closed-form determinant
 * formula. Parallel or degenerate input returns NaN components.
 */
using UnityEngine;

public class MathHelpers
{
    /// <summary>
    /// Approximate the intersection between 2 lines defined with start and end points, using the line equations.
    /// </summary>
    public static Vector2 RayRayIntersection2d(Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2)
    {
        float a1 = start1.x;
        float b1 = start1.y;
        float a2 = end1.x;
        float b2 = end1.y;
        float c1 = start2.x;
        float d1 = start2.y;
        float c2 = end2.x;
        float d2 = end2.y;
        // Denom is the cross product of the two direction vectors. It is zero for parallel lines
        // or a zero-length pair, and only an exact zero is caught, so near-parallel lines give
        // very large coordinates.
        float denom = ((a1 - a2) * (d1 - d2)) - ((b1 - b2) * (c1 - c2));
        if (denom == 0f) {
            return new Vector2(float.NaN, float.NaN);
        }
        // For example, (0,0)-(2,2) and (0,2)-(2,0) give denom -8 and (1,1). The result can lie
        // outside both segments.
        float num1 = (((c1 - c2) * ((a1 * b2) - (b1 * a2))) - ((a1 - a2) * ((c1 * d2) - (d1 * c2)))) / denom;
        float num2 = (((d1 - d2) * ((a1 * b2) - (b1 * a2))) - ((b1 - b2) * ((c1 * d2) - (d1 * c2)))) / denom;

        return new Vector2(num1, num2);
    }

    /// <summary>
    /// Approximate the intersection between 2 lines defined with start and end points, using the line equations.
    /// </summary>
    public static Vector3 RayRayIntersection2d(Vector3 start1, Vector3 end1, Vector3 start2, Vector3 end2)
    {
        float a1 = start1.x;
        float b1 = start1.y;
        float a2 = end1.x;
        float b2 = end1.y;
        float c1 = start2.x;
        float d1 = start2.y;
        float c2 = end2.x;
        float d2 = end2.y;
        float denom = ((a1 - a2) * (d1 - d2)) - ((b1 - b2) * (c1 - c2));

        if (denom == 0f) {
            return new Vector3(float.NaN, float.NaN, float.NaN);
        }

        float num1 = (((c1 - c2) * ((a1 * b2) - (b1 * a2))) - ((a1 - a2) * ((c1 * d2) - (d1 * c2)))) / denom;
        float num2 = (((d1 - d2) * ((a1 * b2) - (b1 * a2))) - ((b1 - b2) * ((c1 * d2) - (d1 * c2)))) / denom;

        // Only x and y take part in the intersection; z is copied from start1.
        return new Vector3(num1, num2, start1.z);
    }
}
