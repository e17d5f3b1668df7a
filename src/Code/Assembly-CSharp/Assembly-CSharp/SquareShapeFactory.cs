using UnityEngine;

// Piece 0 is the whole picture (the backdrop), pieces 1..n-1 equal rectangles on a grid.
public class SquareShapeFactory : IShapeFactory
{
    public bool forceSquare;
    public float heightRatio = 1f;
    public bool hideBevel;

    private int piecesPerRow;

    public SquareShapeFactory(int piecesPerRow)
    {
        this.piecesPerRow = piecesPerRow;
    }

    // Without forceSquare the rows fill the picture with pieces about square; with it the pieces are
    // square in world units and the rows that fit are centred, the backdrop showing above and below.
    private int GetRows()
    {
        return forceSquare ? Mathf.Max(1, Mathf.FloorToInt(piecesPerRow * heightRatio + 0.001f)) : Mathf.Max(1, Mathf.RoundToInt(piecesPerRow * heightRatio));
    }

    public int GetPieceCount()
    {
        return piecesPerRow * GetRows() + 1;
    }

    public float GetBevelDistance(int pieceId)
    {
        return (hideBevel || pieceId == 0) ? 0f : 0.05f;
    }

    public Vector2[] CreateBoundary(int pieceId)
    {
        if (pieceId == 0)
        {
            return new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        }
        int rows = GetRows();
        float width = 1f / piecesPerRow;
        float height = forceSquare ? width / heightRatio : 1f / rows;
        float x = ((pieceId - 1) % piecesPerRow) * width;
        float y = (1f - rows * height) / 2f + ((pieceId - 1) / piecesPerRow) * height;
        return new Vector2[] { new Vector2(x, y), new Vector2(x, y + height), new Vector2(x + width, y + height), new Vector2(x + width, y) };
    }
}
