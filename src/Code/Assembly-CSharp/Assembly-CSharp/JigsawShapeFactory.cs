using UnityEngine;
using System.Collections.Generic;

// One piece per grid piece; its boundary walks the sides as JigsawDrawing.DrawClippedPiece draws them
// (bottom and right backwards, top and left forwards: clockwise), scaled to image coordinates.
public class JigsawShapeFactory : IShapeFactory
{
    private JigsawGrid grid;
    private int sideSmoothness;
    private int plugSteps;

    public JigsawShapeFactory(JigsawGrid grid, int sideSmoothness, int plugSteps)
    {
        this.grid = grid;
        this.sideSmoothness = Mathf.Max(1, sideSmoothness);
        this.plugSteps = Mathf.Max(1, plugSteps);
    }

    public int GetPieceCount()
    {
        return grid.Pieces.Count;
    }

    public float GetBevelDistance(int pieceId)
    {
        return 0.05f;
    }

    public Vector2[] CreateBoundary(int pieceId)
    {
        JigsawPiece p = grid.Pieces[pieceId];
        List<Vector2> points = new List<Vector2>();
        AddSide(points, p.bottom, true);
        AddSide(points, p.right, true);
        AddSide(points, p.top, false);
        AddSide(points, p.left, false);
        return points.ToArray();
    }

    private void AddSide(List<Vector2> points, JigsawSide side, bool backwards)
    {
        float start = backwards ? 1f : 0f, end = 1f - start;
        if (side.plug == null)
        {
            AddCurve(points, side.side.lerp, start, end, sideSmoothness);
            return;
        }
        AddCurve(points, side.side.lerp, start, backwards ? side.plugEnd : side.plugStart, sideSmoothness);
        AddCurve(points, side.plug.lerp, start, end, plugSteps);
        AddCurve(points, side.side.lerp, backwards ? side.plugStart : side.plugEnd, end, sideSmoothness);
    }

    // Adds the curve's points from 'from' up to, but not including, 'to'.
    private void AddCurve(List<Vector2> points, System.Func<float, Vector2> curve, float from, float to, int steps)
    {
        for (int i = 0; i < steps; i++)
        {
            Vector2 point = curve(from + (to - from) * i / steps);
            points.Add(new Vector2(point.x / grid.ImageWidth, point.y / grid.ImageHeight));
        }
    }
}
