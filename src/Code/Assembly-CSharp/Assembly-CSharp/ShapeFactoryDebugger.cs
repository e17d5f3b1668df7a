/*
 * Outlines each piece of an IShapeFactory with debug lines, scaling image-coordinate boundaries to
 * world units by the picture's size.
 */
using UnityEngine;

public static class ShapeFactoryDebugger
{
    // Draws every piece's boundary at its place in world units, the picture's corner at origin.
    public static void DebugDrawShapeFactory(IShapeFactory factory, float imageWidth, float imageHeight, Vector3 origin)
    {
        for (int pieceId = 0; pieceId < factory.GetPieceCount(); pieceId++)
        {
            Vector2[] boundary = factory.CreateBoundary(pieceId);
            // Piece 0, the backdrop in the grid factories, is white.
            Color color = pieceId == 0 ? Color.white : Color.green;
            for (int i = 0; i < boundary.Length; i++)
            {
                Vector2 a = boundary[i];
                // The index wraps to close the outline.
                Vector2 b = boundary[(i + 1) % boundary.Length];
                // Lines stay for 20 seconds.
                Debug.DrawLine(origin + new Vector3(a.x * imageWidth, a.y * imageHeight), origin + new Vector3(b.x * imageWidth, b.y * imageHeight), color, 20);
            }
        }
    }
}
