using UnityEngine;

// Piece 0 is the whole picture (the backdrop), pieces 1..n-1 equal pointy-topped hexagons in offset
// rows: piecesPerRow whole hexagons in even rows, one fewer in odd rows, the rows that fit centred.
public class HexagonShapeFactory : IShapeFactory
{
    public bool forceSquare;
    public float heightRatio = 1f;
    public bool hideBevel;
    // A hexagon's height over its width in world units (a regular hexagon's is 1.155); forceSquare makes it 1.
    public float heightModifier = 1.39f;

    private int piecesPerRow;

    public HexagonShapeFactory(int piecesPerRow)
    {
        this.piecesPerRow = piecesPerRow;
    }

    private float GetHeight()
    {
        return (forceSquare ? 1f : heightModifier) / (piecesPerRow * heightRatio);
    }

    // Rows after the first are three quarters of a hexagon apart.
    private int GetRows()
    {
        return Mathf.Max(1, Mathf.FloorToInt((1f / GetHeight() - 1f) / 0.75f + 0.001f) + 1);
    }

    public int GetPieceCount()
    {
        int rows = GetRows();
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
        float width = 1f / piecesPerRow, height = GetHeight();
        int index = pieceId - 1, row = 0;
        while (index >= piecesPerRow - row % 2)
        {
            index -= piecesPerRow - row % 2;
            row++;
        }
        float x = (index + 0.5f + (row % 2) * 0.5f) * width;
        float y = (1f - (0.75f * (GetRows() - 1) + 1f) * height) / 2f + (0.5f + 0.75f * row) * height;
        float w = width / 2f, h = height / 2f, q = height / 4f;
        return new Vector2[] { new Vector2(x, y - h), new Vector2(x - w, y - q), new Vector2(x - w, y + q), new Vector2(x, y + h), new Vector2(x + w, y + q), new Vector2(x + w, y - q) };
    }
}
