using UnityEngine;
using System.Collections.Generic;

public partial class MeshFactory
{
    // Every mesh after the first comes this much nearer the camera: the backdrop, made first, stays behind the pieces.
    private const float zFightStep = 0.01f;

    // The mesh of one piece from its boundary (image coordinates, clockwise as the camera sees it), in world units
    // around the middle of the boundary's bounds, which centerOffset returns. The camera looks along +z: the outline
    // lies at z 0 for the first mesh and zFightStep nearer for the rest (the z-fight correction); with a bevel the face
    // is inset by bevelSize, raised bevelSize towards the camera and bridged out to the outline. The sides run back to
    // depth, where the back face is. Submeshes: 0 picture (face and bevel), 1 sides, 2 back. uv = image coordinates.
    public Mesh CreateMeshFromBoundary(Vector2[] boundary, out Vector2 centerOffset)
    {
        Vector2 scale = new Vector2(imageWidth, imageHeight);
        Vector2 min = boundary[0], max = boundary[0];
        float area = 0f;
        for (int i = 0; i < boundary.Length; i++)
        {
            Vector2 next = boundary[(i + 1) % boundary.Length];
            min = Vector2.Min(min, boundary[i]);
            max = Vector2.Max(max, boundary[i]);
            area += boundary[i].x * next.y - next.x * boundary[i].y;
        }
        if (area > 0f)
        {
            boundary = (Vector2[])boundary.Clone();
            System.Array.Reverse(boundary);
        }
        // Centred, so that ExpandBoundary's intersections keep their precision.
        Vector2[] centered = Transform(boundary, (min + max) / 2f, Vector2.one);
        centerOffset = Vector2.Scale((min + max) / 2f, scale);

        float front = zFightCorrection;
        if (enableZFightCorrection)
        {
            zFightCorrection = -zFightStep;
        }
        Vector2[] outline = Transform(centered, Vector2.zero, scale);
        Vector2[] face = includeBevel ? Inset(centered, outline, scale) : outline;
        float faceZ = includeBevel ? front - bevelSize : front;

        List<Vector3> vertices = new List<Vector3>();
        List<int>[] submeshes = { new List<int>(), new List<int>(), new List<int>() };
        AddFace(vertices, submeshes[0], face, faceZ, false);
        if (includeBevel)
        {
            AddBridge(vertices, submeshes[0], outline, front, face, faceZ);
        }
        AddBridge(vertices, submeshes[1], outline, front + depth, outline, front);
        if (includeBackfaces)
        {
            AddFace(vertices, submeshes[2], outline, front + depth, true);
        }

        Vector2[] uv = new Vector2[vertices.Count];
        for (int i = 0; i < uv.Length; i++)
        {
            uv[i] = new Vector2((vertices[i].x + centerOffset.x) / imageWidth, (vertices[i].y + centerOffset.y) / imageHeight);
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.uv = uv;
        mesh.subMeshCount = submeshes.Length;
        for (int i = 0; i < submeshes.Length; i++)
        {
            mesh.SetTriangles(submeshes[i].ToArray(), i);
        }
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    // The face: the outline inset by bevelSize, in world units.
    private Vector2[] Inset(Vector2[] centered, Vector2[] outline, Vector2 scale)
    {
        Vector2[] face = Transform(ExpandBoundary(centered, -bevelSize), Vector2.zero, scale);
        int n = face.Length;
        for (int i = 0; i < n; i++)
        {
            // Nearly parallel sides leave ExpandBoundary's intersection unreliable: past a miter limit, use the sides' mean normal.
            if ((face[i] - outline[i]).magnitude > 2f * bevelSize)
            {
                Vector2 a = outline[i] - outline[(i + n - 1) % n], b = outline[(i + 1) % n] - outline[i];
                face[i] = outline[i] + (new Vector2(a.y, -a.x).normalized + new Vector2(b.y, -b.x).normalized).normalized * bevelSize;
            }
        }
        // Where the outline curves tighter than the bevel, the inset folds over: fold each backward edge to a point.
        for (int pass = 0, folds = 1; folds > 0 && pass < n; pass++)
        {
            folds = 0;
            for (int i = 0; i < n; i++)
            {
                Vector2 a = face[(i + 1) % n] - face[i], b = outline[(i + 1) % n] - outline[i];
                if (a.x * b.x + a.y * b.y < 0f)
                {
                    face[i] = face[(i + 1) % n] = (face[i] + face[(i + 1) % n]) / 2f;
                    folds++;
                }
            }
        }
        return face;
    }

    private Vector2[] Transform(Vector2[] points, Vector2 offset, Vector2 scale)
    {
        Vector2[] result = new Vector2[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            result[i] = Vector2.Scale(points[i] - offset, scale);
        }
        return result;
    }

    // Bridge a to b: with a the outer or farther ring, the triangles face out of the piece.
    private void AddBridge(List<Vector3> vertices, List<int> triangles, Vector2[] a, float aDepth, Vector2[] b, float bDepth)
    {
        Vector3[] bridgeVertices;
        int[] indices;
        Bridge(out bridgeVertices, out indices, a, aDepth, b, bDepth, vertices.Count);
        vertices.AddRange(bridgeVertices);
        triangles.AddRange(indices);
    }

    private void AddFace(List<Vector3> vertices, List<int> triangles, Vector2[] polygon, float z, bool back)
    {
        int offset = vertices.Count;
        foreach (Vector2 point in polygon)
        {
            vertices.Add(new Vector3(point.x, point.y, z));
        }
        List<int> face = Triangulate(polygon);
        for (int i = 0; i < face.Count; i += 3)
        {
            triangles.Add(offset + face[i]);
            triangles.Add(offset + face[back ? i + 2 : i + 1]);
            triangles.Add(offset + face[back ? i + 1 : i + 2]);
        }
    }

    // Ear clipping of a clockwise polygon (concave ones too); the triangles come out clockwise.
    private List<int> Triangulate(Vector2[] polygon)
    {
        List<int> remaining = new List<int>();
        List<int> triangles = new List<int>();
        for (int i = 0; i < polygon.Length; i++)
        {
            remaining.Add(i);
        }
        while (remaining.Count >= 3)
        {
            int count = remaining.Count, ear = -1, best = 0;
            float bestDeterminant = float.MinValue;
            for (int i = 0; i < count && ear < 0; i++)
            {
                Triangle t = new Triangle(polygon[remaining[(i + count - 1) % count]], polygon[remaining[i]], polygon[remaining[(i + 1) % count]]);
                float determinant = t.determinant(t.p0, t.p1, t.p2);
                if (determinant > bestDeterminant)
                {
                    bestDeterminant = determinant;
                    best = i;
                }
                // Convex (positive) with no other corner inside, or a straight run (zero) that is dropped without a triangle.
                bool empty = determinant >= 0f;
                for (int j = 2; j < count - 1 && empty && determinant > 0f; j++)
                {
                    empty = !t.contains(polygon[remaining[(i + j) % count]]);
                }
                if (empty)
                {
                    ear = i;
                }
            }
            // Rounding can leave no clean ear: take the most convex corner rather than stall.
            if (ear < 0)
            {
                ear = best;
            }
            int previous = remaining[(ear + count - 1) % count], current = remaining[ear], following = remaining[(ear + 1) % count];
            Triangle clipped = new Triangle(polygon[previous], polygon[current], polygon[following]);
            if (clipped.determinant(clipped.p0, clipped.p1, clipped.p2) > 0f)
            {
                triangles.Add(previous);
                triangles.Add(current);
                triangles.Add(following);
            }
            remaining.RemoveAt(ear);
        }
        return triangles;
    }
}
