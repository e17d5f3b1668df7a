using UnityEngine;

// Piece 0 is the whole picture (the backdrop), pieces 1..n-1 equal diamonds in offset rows:
// piecesPerRow whole diamonds in even rows, one fewer in odd rows, half a diamond higher and across.
public class DiamondShapeFactory : IShapeFactory
{
    public bool forceSquare;
    public float heightRatio = 1f;
    public bool hideBevel;

    private int piecesPerRow;

    public DiamondShapeFactory(int piecesPerRow)
    {
        this.piecesPerRow = piecesPerRow;
    }

    // Half-heights that the picture holds: without forceSquare a whole number of them fills it with
    // diamonds about square; with forceSquare the diamonds are square and the rows that fit are centred.
    private int GetHalfSteps()
    {
        return forceSquare ? Mathf.Max(2, Mathf.FloorToInt(2f * piecesPerRow * heightRatio + 0.001f)) : Mathf.Max(2, Mathf.RoundToInt(2f * piecesPerRow * heightRatio));
    }

    public int GetPieceCount()
    {
        int rows = GetHalfSteps() - 1;
        return rows * piecesPerRow - rows / 2 + 1;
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
        int halfSteps = GetHalfSteps();
        float width = 1f / piecesPerRow;
        float height = forceSquare ? width / heightRatio : 2f / halfSteps;
        int index = pieceId - 1, row = 0;
        while (index >= piecesPerRow - row % 2)
        {
            index -= piecesPerRow - row % 2;
            row++;
        }
        float x = (index + 0.5f + (row % 2) * 0.5f) * width;
        float y = (1f - halfSteps * height / 2f) / 2f + (row + 1) * height / 2f;
        return new Vector2[] { new Vector2(x, y - height / 2f), new Vector2(x - width / 2f, y), new Vector2(x, y + height / 2f), new Vector2(x + width / 2f, y) };
    }
}
