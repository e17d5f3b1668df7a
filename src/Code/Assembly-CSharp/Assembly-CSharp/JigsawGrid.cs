/*
 * Builds a random jigsaw cut over an image. It lays out a grid of (columns+1)×(rows+1) corner
 * points, jitters the interior ones and gives each interior point a random rotation. Each piece
 * then gets cubic-bezier right and bottom sides whose control arms are turned by those rotations,
 * and sides that face another piece get a tab pointing randomly one way or the other. A second
 * pass fills every piece's top and left with the very JigsawSide object of its upper or left
 * neighbour. All randomness comes from one SeededRandom, so the same seed and arguments rebuild
 * the same cut.
 */
using UnityEngine;
using System.Collections.Generic;

public class JigsawGrid
{
    public List<JigsawGridPoint> Points;
    public List<JigsawPiece> Pieces;

    public float ImageWidth;
    public float ImageHeight;

    public JigsawGrid(int pieceColumns, int pieceRows, float imageWidth, float imageHeight, float rotation = (2f / 5f), float displacement = (1f / 10f), uint seed = 0)
    {
        // A seed of 0 means "choose one" from Unity's global random. The negative half wraps when
        // cast to uint, and the loop draws again if the result is 0.
        while (seed == 0)
        {
            seed = (uint)Random.Range(int.MinValue, int.MaxValue);
        }
        ImageWidth = imageWidth;
        ImageHeight = imageHeight;

        SeededRandom rand = new SeededRandom(seed);

        Points = new List<JigsawGridPoint>();
        Pieces = new List<JigsawPiece>();

        int pointColumns = pieceColumns + 1;
        int pointRows = pieceRows + 1;

        // Size of one piece in image units; for example, width 400 split into 4 columns gives 100.
        float pieceRatioWidth = ImageWidth / pieceColumns;
        float pieceRatioHeight = ImageHeight / pieceRows;

        // Tab width is a fifth of the smaller piece dimension; for example, 100×80 pieces give 16.
        float plugSize = Mathf.Min(pieceRatioWidth, pieceRatioHeight) / 5.0f;

        // Largest jitter; for example, displacement 0.1 on 100-wide pieces allows ±10.
        float displacementWidth = displacement * pieceRatioWidth;
        float displacementHeight = displacement * pieceRatioHeight;

        for (int row = 0; row < pointRows; row++)
        {
            for (int column = 0; column < pointColumns; column++)
            {
                float x = pieceRatioWidth * column;
                float y = pieceRatioHeight * row;

                // A rotation in [-rotation, rotation) is drawn for every point, even border points
                // that zero it next. This keeps the draw order of the random sequence fixed by
                // grid position.
                JigsawGridPoint jgp = new JigsawGridPoint(x, y, (rand.nextFloat() * 2.0f - 1.0f) * rotation);

                if (column == 0 || row == 0 || column == pointColumns - 1 || row == pointRows - 1)
                {
                    jgp.rotation = 0.0f;
                    jgp.edge = true;
                }

                // Only interior columns move in x and only interior rows move in y. A border point
                // can therefore slide along its edge but never leave it, which keeps the image
                // outline rectangular.
                if (column > 0 && column != pointColumns - 1)
                {
                    jgp.x += rand.nextFloatRange(-displacementWidth, displacementWidth);
                }

                if (row > 0 && row != pointRows - 1)
                {
                    jgp.y += rand.nextFloatRange(-displacementHeight, displacementHeight);
                }

                this.Points.Add(jgp);

            }
        }

        // Control-arm length as a fraction of piece size; the default rotation of 0.4 gives 0.25 +
        // 0.0667 ≈ 0.317.
        float controlRandomDistance = 0.25f + (rotation / 6.0f);

        for (int y = 0; y < pointRows - 1; y++)
        {
            for (int x = 0; x < pointColumns - 1; x++)
            {
                JigsawPiece p = new JigsawPiece();

                // Points are stored row-major, so the corner at (x, y) is at x + y*pointColumns.
                p.topLeft = Points[x + (y * pointColumns)];
                p.topRight = Points[(x + 1) + (y * pointColumns)];
                p.bottomLeft = Points[x + ((y + 1) * pointColumns)];
                p.bottomRight = Points[(x + 1) + ((y + 1) * pointColumns)];

                // Only the first row and first column build their own top and left sides. The top
                // runs right to left, the same way every bottom side does, so a borrowed bottom
                // lines up as the next row's top.
                if (y == 0)
                {
                    p.top = new JigsawSide();
                    p.top.side = new CubicBezier(p.topRight.toVector2(), p.topLeft.toVector2());
                }

                if (x == 0)
                {
                    p.left = new JigsawSide();
                    p.left.side = new CubicBezier(p.topLeft.toVector2(), p.bottomLeft.toVector2());
                }

                p.right = new JigsawSide();
                p.bottom = new JigsawSide();
                // The right side runs top to bottom. Its arms point down from topRight and up from
                // bottomRight, each turned by that corner's rotation and about 0.317 of the piece
                // height long.
                p.right.side = new CubicBezier(p.topRight.toVector2(), p.bottomRight.toVector2(),
                    p.topRight.getControlPoint(0, 1, pieceRatioHeight * (controlRandomDistance)),
                    p.bottomRight.getControlPoint(0, -1, pieceRatioHeight * (controlRandomDistance)));

                p.bottom.side = new CubicBezier(p.bottomRight.toVector2(), p.bottomLeft.toVector2(),
                    p.bottomRight.getControlPoint(-1, 0, pieceRatioWidth * (controlRandomDistance)),
                    p.bottomLeft.getControlPoint(1, 0, pieceRatioWidth * (controlRandomDistance)));

                // Tabs go only on sides shared with another piece: x < pointColumns-2 excludes the
                // last column, and y < pointRows-2 excludes the last row.
                if (x < pointColumns - 2)
                {
                    p.attachPlug(p.right, plugSize, rand);
                }

                if (y < pointRows - 2)
                {
                    p.attachPlug(p.bottom, plugSize, rand);
                }


                // Pieces are appended row-major, so piece (x, y) is at x + y*(pointColumns-1),
                // which the second pass relies on.
                Pieces.Add(p);

            }
        }


        // Runs after every piece exists. A missing top or left is set to the neighbour's bottom or
        // right object itself, so both pieces share one curve and one tab. Row 0 and column 0
        // already have their sides, so the indices y-1 and x-1 are never reached there.
        for (int y = 0; y < pointRows - 1; y++)
        {
            for (int x = 0; x < pointColumns - 1; x++)
            {
                JigsawPiece p = Pieces[x + (y * (pointColumns - 1))];
                if (p.top == null)
                {
                    p.top = Pieces[x + ((y - 1) * (pointColumns - 1))].bottom;
                }

                if (p.left == null)
                {
                    p.left = Pieces[(x - 1) + (y * (pointColumns - 1))].right;
                }
            }
        }


    }
}

/// <summary>
/// A grid corner whose rotation turns the control arms of every side curve that starts or ends at
/// it.
/// </summary>
public class JigsawGridPoint
{
    public float x;
    public float y;
    public float rotation;
    public bool edge;

    public JigsawGridPoint(float x, float y, float rotation)
    {
        this.x = x;
        this.y = y;
        this.rotation = rotation;
    }

    public Vector2 toVector2()
    {
        return new Vector2(x, y);
    }

    /// <summary>
    /// The parameters x and y give only a direction. Its angle plus rotation sets where the arm
    /// points from this corner's position. For example, a corner at (100, 50) with rotation 0,
    /// direction (0, 1) and magnitude 30 returns (100, 80).
    /// </summary>
    public Vector2 getControlPoint(float x, float y, float magnitude = 40)
    {
        float baseAngle = Mathf.Atan2(y, x);
        return new Vector2(this.x + (Mathf.Cos(rotation + baseAngle) * magnitude),
            this.y + (Mathf.Sin(rotation + baseAngle) * magnitude));
    }
}

public class JigsawPiece
{
    public Vector2 center;

    public JigsawSide top;
    public JigsawSide bottom;
    public JigsawSide left;
    public JigsawSide right;

    public JigsawGridPoint topLeft;
    public JigsawGridPoint topRight;
    public JigsawGridPoint bottomLeft;
    public JigsawGridPoint bottomRight;

    /// <summary>
    /// Centres a tab of width plugSize at t = 0.5 of the side, with the straight p1–p2 distance as
    /// the length. For example, length 100 and plugSize 16 give proportion 0.16, plugStart 0.42 and
    /// plugEnd 0.58. The tab direction is ±1 with even odds.
    /// </summary>
    public void attachPlug(JigsawSide side, float plugSize, SeededRandom random)
    {
        float length = Vector2.Distance(side.side.p1, side.side.p2);
        float proportion = plugSize / length;
        side.plugStart = 0.50f - (proportion / 2.0f);
        side.plugEnd = side.plugStart + proportion;

        side.plug = new JigsawPlug(side.side.lerp(side.plugStart), side.side.lerp(side.plugEnd), (random.nextFloat() < 0.5f) ? -1 : 1);

    }
}

/// <summary>
/// A tab made of four cubic curves. They are laid out in a local frame whose baseline runs along x
/// from -half to +half with the tab rising in +y, then rotated to the baseline's angle and moved to
/// its midpoint. A negative direction mirrors y first, so the tab bulges to the other side.
/// </summary>
public class JigsawPlug
{
    public CubicBezier c1;
    public CubicBezier c2;
    public CubicBezier c3;
    public CubicBezier c4;

    public JigsawPlug(Vector2 tp1, Vector2 tp2, int direction)
    {

        float length = Vector2.Distance(tp1, tp2);
        // For example, a baseline of 16 gives a tip at (0, 24) and shoulders at y = 0.4×24 = 9.6.
        float heightLength = length * 1.5f;
        float controlLength = 0.40f;
        float halfLength = length / 2.0f;
        float quarterLength = length / 4.0f;

        Vector2 e1 = new Vector2(-halfLength, 0f);
        Vector2 e2 = new Vector2(-halfLength, heightLength * controlLength);
        Vector2 e3 = new Vector2(0f, heightLength);
        Vector2 e4 = new Vector2(halfLength, heightLength * controlLength);
        Vector2 e5 = new Vector2(halfLength, 0f);

        float baseAngle = Mathf.Atan2(tp2.y - tp1.y, tp2.x - tp1.x);
        Vector2 median = new Vector2(tp1.x + (tp2.x - tp1.x) / 2.0f, tp1.y + (tp2.y - tp1.y) / 2.0f);

        if (direction < 0)
        {
            e1.y *= -1;
            e2.y *= -1;
            e3.y *= -1;
            e4.y *= -1;
            e5.y *= -1;
        }

        e1 = transformPoint(e1, median, baseAngle);
        e2 = transformPoint(e2, median, baseAngle);
        e3 = transformPoint(e3, median, baseAngle);
        e4 = transformPoint(e4, median, baseAngle);
        e5 = transformPoint(e5, median, baseAngle);

        // The control points are written in the same local frame and transformed afterwards, while
        // the endpoints e1–e5 are already transformed. The ±(half+quarter) x-values on c2 and c3
        // flare the tab wider than its neck.
        c1 = new CubicBezier(e1, e2, new Vector2(-halfLength + quarterLength, 0f), new Vector2(-halfLength + quarterLength, heightLength * controlLength - quarterLength));
        c2 = new CubicBezier(e2, e3, new Vector2(-halfLength - quarterLength, heightLength * controlLength + quarterLength), new Vector2(-halfLength - quarterLength, heightLength));
        c3 = new CubicBezier(e3, e4, new Vector2(halfLength + quarterLength, heightLength), new Vector2(halfLength + quarterLength, heightLength * controlLength + quarterLength));
        c4 = new CubicBezier(e4, e5, new Vector2(halfLength - quarterLength, heightLength * controlLength - quarterLength), new Vector2(halfLength - quarterLength, 0));

        if (direction < 0)
        {
            c1.cp1.y *= -1f;
            c1.cp2.y *= -1f;
            c2.cp1.y *= -1f;
            c2.cp2.y *= -1f;
            c3.cp1.y *= -1f;
            c3.cp2.y *= -1f;
            c4.cp1.y *= -1f;
            c4.cp2.y *= -1f;
        }

        c1.cp1 = transformPoint(c1.cp1, median, baseAngle);
        c1.cp2 = transformPoint(c1.cp2, median, baseAngle);
        c2.cp1 = transformPoint(c2.cp1, median, baseAngle);
        c2.cp2 = transformPoint(c2.cp2, median, baseAngle);
        c3.cp1 = transformPoint(c3.cp1, median, baseAngle);
        c3.cp2 = transformPoint(c3.cp2, median, baseAngle);
        c4.cp1 = transformPoint(c4.cp1, median, baseAngle);
        c4.cp2 = transformPoint(c4.cp2, median, baseAngle);
    }

    /// <summary>
    /// Splits pos into quarters, one per curve, and rescales each quarter to 0–1. For example, pos
    /// 0.6 gives c3 at t = 0.4, and pos 1 gives c4 at t = 1.
    /// </summary>
    public Vector2 lerp(float pos)
    {
        if (pos < 0.25f) return c1.lerp(pos * 4.0f);
        else if (pos < 0.5f) return c2.lerp((pos - 0.25f) * 4.0f);
        else if (pos < 0.75f) return c3.lerp((pos - 0.50f) * 4.0f);
        else return c4.lerp((pos - 0.75f) * 4.0f);

    }

    /// <summary>
    /// Rotates the point about the local origin by angle through its polar form, then shifts it by
    /// origin.
    /// </summary>
    private Vector2 transformPoint(Vector2 point, Vector2 origin, float angle)
    {
        float magnitude = point.magnitude;
        float baseAngle = Mathf.Atan2(point.y, point.x);

        point.x = origin.x + (Mathf.Cos(angle + baseAngle) * magnitude);
        point.y = origin.y + (Mathf.Sin(angle + baseAngle) * magnitude);
        return point;
    }
}

/// <summary>
/// plugStart and plugEnd are the t-values on side between which the tab replaces the side curve. A
/// side without a plug keeps the 0.4 and 0.6 defaults.
/// </summary>
public class JigsawSide
{
    public JigsawPlug plug;
    public CubicBezier side;
    public float plugStart = 0.40f;
    public float plugEnd = 0.60f;
}
