using UnityEngine;

// Cuts a picture into pieces. Boundaries are in image coordinates (0..1 across the picture's
// width and height, y up, the same as uv) and run clockwise, as the camera sees the front.
public interface IShapeFactory
{
    int GetPieceCount();

    // Bevel around the piece's face in world units; 0 for none.
    float GetBevelDistance(int pieceId);

    Vector2[] CreateBoundary(int pieceId);
}
