using UnityEngine;

public class Triangle
{
    /// <summary>
    /// Corner points of the triangle to be drawn.
    /// </summary>
    public Vector2 p0, p1, p2;

    /// <summary>
    /// Class for drawing a triangle in 2d given 3 points.
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    public Triangle(Vector2 p0, Vector2 p1, Vector2 p2)
    {
        this.p0 = p0;
        this.p1 = p1;
        this.p2 = p2;
    }

    /// <summary>
    /// Check if a point lies within a triangle.
    /// </summary>
    /// <param name="p">The point to check if it lies within the defined triangle.</param>
    /// <returns>True if the point lies within and false otherwise.</returns>
    public bool contains(Vector2 p)
    {
        // Strict tests, so points exactly on an edge or corner return false. Both sign cases are
        // accepted, so the winding order of p0, p1, p2 does not matter.
        if (determinant(p0, p1, p) > 0f && determinant(p1, p2, p) > 0f && determinant(p2, p0, p) > 0f)
            return true;
        if (determinant(p0, p1, p) < 0f && determinant(p1, p2, p) < 0f && determinant(p2, p0, p) < 0f)
            return true;
        return false;
    }

    /// <summary>
    /// Twice the signed area with p1 as pivot; zero when collinear. Example: (1,0), (0,0), (0,1)
    /// gives 1.
    /// </summary>
    public float determinant(Vector2 p0, Vector2 p1, Vector2 p2)
    {
        return (p0.x - p1.x) * (p2.y - p1.y) - (p2.x - p1.x) * (p0.y - p1.y);
    }

    public Vector2 getCenter()
    {
        return new Vector2((p0.x + p1.x + p2.x) / 3, (p0.y + p1.y + p2.y) / 3);
    }

    /// <summary>
    /// Draw edge lines of triangle in debugger.
    /// </summary>
    public void debugDraw()
    {
        // Drawn at z = 0 and visible for 10 seconds.
        Debug.DrawLine(new Vector3(p0.x, p0.y), new Vector3(p1.x, p1.y), Color.green, 10f);
        Debug.DrawLine(new Vector3(p1.x, p1.y), new Vector3(p2.x, p2.y), Color.green, 10f);
        Debug.DrawLine(new Vector3(p2.x, p2.y), new Vector3(p0.x, p0.y), Color.green, 10f);
    }
}
