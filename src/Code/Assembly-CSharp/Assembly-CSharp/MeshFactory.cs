/*
 * Turns piece boundaries from an IShapeFactory into meshes. Boundaries are stored normalised and
 * scaled by the image size given to SetMeshScale. CreateMeshFromShapeFactory reads the piece's
 * bevel setting and then hands the boundary to CreateMeshFromBoundary. ExpandBoundary offsets a
 * polygon by a fixed distance, and Bridge stitches two equal-length rings into a closed band of
 * triangles.
 */
using UnityEngine;

public partial class MeshFactory
{
    private float zFightCorrection;
    private float imageWidth;
    private float imageHeight;
    public float depth;
    public float bevelSize = 0.05f;

    public bool includeBackfaces = true;

    public bool enableZFightCorrection = true;

    public bool includeBevel = true;

    public MeshFactory()
    {
    }

    public void SetMeshScale(float width, float height)
    {
        imageWidth = width;
        imageHeight = height;
    }

    public Mesh CreateMeshFromShapeFactory(IShapeFactory factory, int pieceId, out Vector2 centerOffset)
    {
        // Each call overwrites bevelSize and includeBevel from the factory for this piece; a
        // distance of 0 turns the bevel off.
        bevelSize = factory.GetBevelDistance(pieceId);
        includeBevel = !(bevelSize == 0);
        return CreateMeshFromBoundary(factory.CreateBoundary(pieceId), out centerOffset);
    }
    
    /// <summary>
    /// Works in scaled image space so the offset is the same distance in x and y, then divides back
    /// to normalised units.
    /// </summary>
    public Vector2[] ExpandBoundary(Vector2[] boundary, float expansion)
    {
        Vector2 topPoint, bottomPoint, side, newNormal;
        Vector2 scale = new Vector2(imageWidth, imageHeight);
        // Holds n+1 edges for an n-point ring. Edge i runs from boundary[i-1] to boundary[i], and
        // edge n repeats edge 0 (last point to first), so the next loop can pair the last edge
        // with the first without wrapping.
        Vector2[] rayPoints = new Vector2[boundary.Length * 2 + 2];

        // Take each side of the boundary and move it away from the
        // center to create a new set of ray points
        for (int i = 0; i <= boundary.Length; i++)
        {
            // Get the two points that make up the boundary side (wrapping around the end of the list)
            if (i == 0)
            {
                topPoint = Vector2.Scale(boundary[boundary.Length - 1], scale);
            }
            else
            {
                topPoint = Vector2.Scale(boundary[i - 1], scale);
            }
            if (i == boundary.Length)
            {
                bottomPoint = Vector2.Scale(boundary[0], scale);
            }
            else
            {
                bottomPoint = Vector2.Scale(boundary[i], scale);
            }

            // Get the vector that represents the side from 'top' to 'bottom', and
            // then produce a perpendicular vector.
            side = bottomPoint - topPoint;
            // The normal is the side rotated 90° counterclockwise. Whether that moves the edge
            // away from the piece depends on the boundary's winding and the sign of expansion.
            newNormal = new Vector2(-side.y, side.x).normalized * expansion;

            // Add the top and bottom points, plus new normal, to translate those two
            // points away from the center piece.
            rayPoints[i * 2] = topPoint + newNormal;
            rayPoints[i * 2 + 1] = bottomPoint + newNormal;
        }

        // Find the intersections between each successive ray
        Vector2[] extendedBoundary = new Vector2[boundary.Length];
        // i = 2, 4, …, 2n intersects offset edges i/2-1 and i/2. These meet near boundary[i/2-1],
        // so output vertex j is the offset of input vertex j. For n = 4, i runs 2, 4, 6, 8.
        for (int i = 2; i < rayPoints.Length; i += 2)
        {
            Vector2 point2;
            Vector2 vector2;
            Vector2 point1 = rayPoints[i - 2];
            Vector2 vector1 = rayPoints[i - 1];

            if (i == rayPoints.Length - 2)
            {
                point2 = rayPoints[i];
                vector2 = rayPoints[i + 1];
            }
            else
            {
                point2 = rayPoints[i];
                vector2 = rayPoints[i + 1];
            }

            Vector2 intersection = MathHelpers.RayRayIntersection2d(point1, vector1, point2, vector2);
            
            intersection.x /= scale.x;
            intersection.y /= scale.y;

            // If the helper gives NaN, the offset copy of the shared vertex (start of the second
            // edge) is used instead.
            if (!float.IsNaN(intersection.x))
            {
                extendedBoundary[i / 2 - 1] = intersection;
            }
            else
            {
                extendedBoundary[i / 2 - 1] = new Vector2(point2.x / scale.x, point2.y / scale.y);
            }
        }

        return extendedBoundary;

    }

    /// <summary>
    /// Lifts both 2D rings to their depths as z and builds the band with the 3D overload. The rings
    /// must be the same length or it throws.
    /// </summary>
    private void Bridge(out Vector3[] vertices, out int[] indices, Vector2[] a, float aDepth, Vector2[] b, float bDepth, int indiceOffset = 0)
    {
        if (a.Length != b.Length)
        {
            throw new UnityException("Indice count must match");
        }

        Vector3[] vertA = new Vector3[a.Length];
        Vector3[] vertB = new Vector3[b.Length];

        for (int i = 0; i < a.Length; i++)
        {
            vertA[i] = new Vector3(a[i].x, a[i].y, aDepth);
            vertB[i] = new Vector3(b[i].x, b[i].y, bDepth);
        }

        Bridge(out vertices, out indices, vertA, vertB, indiceOffset);
    }

    /// <summary>
    /// Vertices interleave the rings as a0, b0, a1, b1, …, with an extra a0, b0 pair at the end to
    /// close the loop. That gives (n+1)*2 vertices and two triangles per step, 6n indices. For n =
    /// 4 there are 10 vertices and 24 indices. Every index is shifted by indiceOffset so the band
    /// can be appended to an existing vertex list.
    /// </summary>
    private void Bridge(out Vector3[] vertices, out int[] indices, Vector3[] a, Vector3[] b, int indiceOffset = 0)
    {
        if (a.Length != b.Length)
        {
            throw new UnityException("Indice count must match");
        }

        vertices = new Vector3[(a.Length + 1) * 2];
        indices = new int[a.Length * 3 * 2];

        for (int i = 0; i <= a.Length; i++)
        {
            Vector3 point1 = a[i % a.Length];
            Vector3 point2 = b[i % a.Length];

            vertices[i * 2] = point1;
            vertices[i * 2 + 1] = point2;

            if (i > 0)
            {
                // Regular face
                int vertIndex = i * 2;
                indices[(i - 1) * 3 * 2] = vertIndex + indiceOffset;
                indices[(i - 1) * 3 * 2 + 1] = (vertIndex - 1) + indiceOffset;
                indices[(i - 1) * 3 * 2 + 2] = (vertIndex - 2) + indiceOffset;

                // Determine the correct vertex for the back-left tri, handling the wrap-around case.
                if (i == 1)
                {
                    // At i = 1 the back triangle would need vertex -1, so it uses b[n-1] at index
                    // 2n-1 instead, which closes the band.
                    indices[(i - 1) * 3 * 2 + 3] = a.Length * 2 - 1 + indiceOffset;
                }
                else
                {
                    indices[(i - 1) * 3 * 2 + 3] = vertIndex - 3 + indiceOffset;
                }
                indices[(i - 1) * 3 * 2 + 4] = (vertIndex - 2) + indiceOffset;
                indices[(i - 1) * 3 * 2 + 5] = (vertIndex - 1) + indiceOffset;
            }
        }
    }
}
