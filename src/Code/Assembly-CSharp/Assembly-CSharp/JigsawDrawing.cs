using UnityEngine;

/// <summary>
/// All drawing state (target, multiplier, offsets) lives in static fields set by DrawPiece and
/// DrawClippedPiece, so every helper here draws into whatever those last set.
/// </summary>
public static class JigsawDrawing
{

    private static Texture2D target = null;
    /// <summary>
    /// Multiply unit-space coordinates into pixels before the offsets are added; e.g. a point at
    /// (1, 1) truncates to pixel (102, 127) with zero offsets.
    /// </summary>
    private static float scaleX = 102.25F;
    private static float scaleY = 127.9F;

    private static float multiplier = 1.0F;
    private static int offsetX = 0;
    private static int offsetY = 0;


    /// <summary>
    /// Ten segments at t steps of 0.1; endpoints are truncated to int, not rounded.
    /// </summary>
    public static void DrawBezier(CubicBezier b)
    {
        for (float count = 0; count < 1; count += 0.1f)
        {
            Vector2 s = b.lerp(count);
            Vector2 d = b.lerp(count + 0.1f);
            DrawLine((int)(s.x * scaleX),(int)(s.y*scaleY), (int)(d.x*scaleX), (int)(d.y*scaleY));
        }
    }

    /// <summary>
    /// The final segment is clamped to end, so a section never draws past its end parameter.
    /// </summary>
    public static void DrawBezierSection(CubicBezier b, float start = 0.0f, float end = 1.0f)
    {
        for (float count = start; count < end; count += 0.1f)
        {
            Vector2 s = b.lerp(count);
            float tEnd = count + 0.1f;
            if (tEnd > end) tEnd = end;
            Vector2 d = b.lerp(tEnd);
            DrawLine((int)(s.x * scaleX), (int)(s.y * scaleY), (int)(d.x * scaleX), (int)(d.y * scaleY));
        }
    }


    /// <summary>
    /// Coordinates are shorts, so lines must stay within the short range. NumLevels minus one is
    /// used as a bit mask, so NumLevels is expected to be a power of two matching IntensityBits.
    /// </summary>
    static void DrawWuLine(short X0, short Y0, short X1, short Y1, Color BaseColor, short NumLevels, ushort IntensityBits)
    {
        ushort IntensityShift, ErrorAdj, ErrorAcc;
        ushort ErrorAccTemp, WeightingComplementMask;
        short DeltaX, DeltaY, Temp, XDir;

        if (Y0 > Y1)
        { // Make sure line goes top to bottom
            Temp = Y0; Y0 = Y1; Y1 = Temp;
            Temp = X0; X0 = X1; X1 = Temp;
        }

        // Draw the initial pixel, which is always exactly intersected by
        // the line and so needs no weighting
        target.SetPixel(X0, Y0, BaseColor);

        if ((DeltaX = (short)(X1 - X0)) >= 0)
        {
            XDir = 1;
        }
        else
        {
            XDir = -1;
            DeltaX = (short)(-DeltaX); // make DeltaX positive
        }

        /*
         * Special-case horizontal, vertical, and diagonal lines, which
         * require no weighting because they go right through the center of
         * every pixel
         */
        if ((DeltaY = (short)(Y1 - Y0)) == 0)
        { // Horizontal line
            // Post-decrement runs the body DeltaX times, drawing every pixel after the first up to
            // X1.
            while (DeltaX-- != 0)
            {
                X0 += XDir;
                target.SetPixel(X0, Y0, BaseColor);
            }
            return;
        }

        if (DeltaX == 0)
        { // Vertical Line
            // DeltaY is at least 1 here, so the do-while draws exactly DeltaY pixels below the
            // first, ending on Y1.
            do
            {
                Y0++;
                target.SetPixel(X0, Y0, BaseColor);
            } while ((DeltaY = (short)(DeltaY - 1)) > 0);
            return;
        }

        if (DeltaX == DeltaY)
        { // 45-degree line
            do
            {
                X0 += XDir;
                Y0++;
                target.SetPixel(X0, Y0, BaseColor);
            } while ((DeltaY = (short)(DeltaY - 1)) > 0);
            return;
        }
        /*
         * Line is not horizontal, diagonal, or vertical
         */
        ErrorAcc = 0;  // initialize the line error accumulator to 0
        /*
         * # of bits by which to shift ErrorAcc to get intensity level
         */
        IntensityShift = (ushort)(16 - IntensityBits);
        /*
         * Mask used to flip all bits in an intensity weighting, producing the
         * result (1 - intensity weighting)
         */
        WeightingComplementMask = (ushort)(NumLevels - 1);

        // Is this an X-major or Y-major line?
        if (DeltaY > DeltaX)
        {
            // Y-major line; calculate 16-bit fixed-point fractional part of a
            // pixel that X advances each time Y advances 1 pixel, truncating the
            // result so that we won't overrun the endpoint along the X axis
            ErrorAdj = (ushort)((((ulong)DeltaX) << 16) / (ulong)DeltaY);
            // Draw all pixels other than the first and last
            while ((DeltaY = (short)(DeltaY - 1)) > 0)
            {
                // With DeltaX 1 and DeltaY 4, ErrorAdj is 65536 / 4 = 16384; the three inner steps
                // reach 49152 without wrapping, so X only reaches X1 at the final pixel.
                ErrorAccTemp = ErrorAcc; // remember current accumulated error
                ErrorAcc += ErrorAdj;    // calculate error for next pixel
                if (ErrorAcc <= ErrorAccTemp)
                {
                    /*
                     * The error accumulator turned over, so advance the X coord
                     */
                    X0 += XDir;
                }
                Y0++; // Y-major, so always advance Y
                /*
                 * The IntensityBits most significant bits of ErrorAcc give us the
                 * intensity weighting for this pixel, and the complement of the
                 * weighting for the paired pixel.
                 */
                ushort Weighting = (ushort)(ErrorAcc >> IntensityShift);


                target.SetPixel(X0, Y0, new Color(Weighting / 100, Weighting / 100, Weighting / 100));
                target.SetPixel(X0 + XDir, Y0, new Color((Weighting ^ WeightingComplementMask) / 100, (Weighting ^ WeightingComplementMask) / 100, (Weighting ^ WeightingComplementMask) / 100));
            }
            /*
             * Draw the final pixel, which is always exactly intersected by the line
             * and so needs no weighting
             */
            target.SetPixel(X1, Y1, BaseColor);
            return;
        }
        /*
         * It's an X-major line; calculate 16-bit fixed-point fractional part of a
         * pixel that Y advances each time X advances 1 pixel, truncating the
         * result to avoid overrunning the endpoint along the X axis
         */
        ErrorAdj = (ushort)((((ulong)DeltaY) << 16) / (ulong)DeltaX);
        // Draw all pixels other than the first and last
        while ((DeltaX = (short)(DeltaX - 1)) > 0)
        {
            // Same accumulator scheme as the Y-major branch with the axes swapped; Y only ever
            // moves down because the endpoints were ordered top to bottom.
            ErrorAccTemp = ErrorAcc; // remember current accumulated error
            ErrorAcc += ErrorAdj;     // calculate error for next pixel
            if (ErrorAcc <= ErrorAccTemp)
            {
                // The error accumulator turned over, so advance the Y coord
                Y0++;
            }
            X0 += XDir; // X-major, so always advance X
            /*
             * The IntensityBits most significant bits of ErrorAcc give us the
             * intensity weighting for this pixel, and the complement of the
             * weighting for the paired pixel.
             */
            ushort Weighting = (ushort)(ErrorAcc >> IntensityShift);
            target.SetPixel(X0, Y0, new Color(0.5f + Weighting, 0.5f + Weighting, 0.5f + Weighting));
            target.SetPixel(X0, Y0 + 1, new Color(0.5f + (Weighting ^ WeightingComplementMask), 0.5f + (Weighting ^ WeightingComplementMask), 0.5f + (Weighting ^ WeightingComplementMask)));

        }
        // Draw the final pixel, which is always exactly intersected by the line
        // and so needs no weighting
        target.SetPixel(X1, Y1, BaseColor);
    }

    /// <summary>
    /// Scales both unit-space points to pixels and truncates toward zero before drawing.
    /// </summary>
    public static void DrawVecLine(Vector2 p1, Vector2 p2)
    {
        DrawLine((int)(p1.x * scaleX), (int)(p1.y * scaleY), (int)(p2.x * scaleX), (int)(p2.y * scaleY));
    }

    /// <summary>
    /// Integer line walk between the endpoints after adding the offsets. Rather than painting a
    /// color, it multiplies each pixel's existing RGB by multiplier and leaves alpha alone, so 1
    /// leaves pixels unchanged and pixels crossed by more than one line are scaled again.
    /// </summary>
    public static void DrawLine(int x0, int y0, int x1, int y1)
    {
        x0 += offsetX;
        y0 += offsetY;
        x1 += offsetX;
        y1 += offsetY;

        int tX = Mathf.Abs(x1 - x0);
        int tY = Mathf.Abs(y1 - y0);

        int dirX = x0 < x1 ? 1 : -1;
        int dirY = y0 < y1 ? 1 : -1;

        // err balances progress on the two axes; e2 decides whether x, y or both step this round.
        int err = tX - tY;

        while (true)
        {
            Color tCol = target.GetPixel(x0, y0);
            tCol.r *= multiplier;
            tCol.g *= multiplier;
            tCol.b *= multiplier;

            target.SetPixel(x0, y0, tCol);
            // Also ends the zero-length case, where the single pixel is scaled once.
            if (x0 == x1 && y0 == y1) break;

            int e2 = 2 * err;
            if (e2 > -tY)
            {
                err -= tY;
                x0 += dirX;
            }

            // When the x step alone lands on the endpoint, that pixel is scaled here and the loop
            // stops before a y step could move past it.
            if (x0 == x1 && y0 == y1)
            {
                tCol = target.GetPixel(x0, y0);
                tCol.r *= multiplier;
                tCol.g *= multiplier;
                tCol.b *= multiplier;
                target.SetPixel(x0, y0, tCol);
                break;
            }

            if (e2 < tX)
            {
                err += tX;
                y0 += dirY;
            }
        }
    }

    /// <summary>
    /// Traces the outline as straight segments. Bottom and right are walked from t=1 to 0 and top
    /// and left from 0 to 1, so each side starts where the previous one ended: bottomLeft,
    /// bottomRight, topRight, topLeft, then back to bottomLeft.
    /// </summary>
    public static void DrawClippedPiece(Texture2D target, JigsawPiece p, float multiplier, int offsetX = 0, int offsetY = 0)
    {
        // 14 steps give 15 plug samples at t = 0, 1/14, ..., 1.
        int detailLevel = 14;
        float distanceStep = 1.0f / detailLevel;

        JigsawDrawing.target = target;
        JigsawDrawing.multiplier = multiplier;
        JigsawDrawing.offsetX = offsetX;
        JigsawDrawing.offsetY = offsetY;

        Vector2 cp = new Vector2(); 
        Vector2 lp = new Vector2();

        // Starting point is the bottom side at t=1; lp always holds the last drawn point so
        // consecutive segments join.
        cp = p.bottom.side.lerp(1.0f);
        lp = cp;

        if (p.bottom.plug != null)
        {
            cp = p.bottom.side.lerp(0.75f);
            DrawVecLine(lp, cp);
            lp = cp;

            // Plugs run along their side's direction, so the bottom and right plugs are sampled
            // from 1 down to 0 to match the reversed walk.
            for (int i = detailLevel; i >= 0; i--)
            {
                cp = p.bottom.plug.lerp(i * distanceStep);
                DrawVecLine(lp, cp);
                lp = cp;
            }

            cp = p.bottom.side.lerp(0.25f);
            DrawVecLine(lp, cp);
            lp = cp;
        }

        cp = p.bottom.side.lerp(0.00f);
        DrawVecLine(lp, cp);
        lp = cp;

        if (p.right.plug != null)
        {
            cp = p.right.side.lerp(0.75f);
            DrawVecLine(lp, cp);
            lp = cp;

            for (int i = detailLevel; i >= 0; i--)
            {
                cp = p.right.plug.lerp(i * distanceStep);
                DrawVecLine(lp, cp);
                lp = cp;
            }

            cp = p.right.side.lerp(0.25f);
            DrawVecLine(lp, cp);
            lp = cp;


        }

        cp = p.right.side.lerp(0.00f);
        DrawVecLine(lp, cp);
        lp = cp;


        if (p.top.plug != null)
        {
            cp = p.top.side.lerp(0.25f);
            DrawVecLine(lp, cp);
            lp = cp;
            
            for (int i = 0; i <= detailLevel; i++)
            {
                cp = p.top.plug.lerp(i * distanceStep);
                DrawVecLine(lp, cp);
                lp = cp;
            }

            cp = p.top.side.lerp(0.75f);
            DrawVecLine(lp, cp);
            lp = cp;
            

        }

        cp = p.top.side.lerp(1.00f);
        DrawVecLine(lp, cp);
        lp = cp;

        if (p.left.plug != null)
        {
            cp = p.left.side.lerp(0.25f);
            DrawVecLine(lp, cp);
            lp = cp;

            for (int i = 0; i <= detailLevel; i++)
            {
                cp = p.left.plug.lerp(i * distanceStep);
                DrawVecLine(lp, cp);
                lp = cp;
            }

            cp = p.left.side.lerp(0.75f);
            DrawVecLine(lp, cp);
            lp = cp;
        }

        cp = p.left.side.lerp(1.00f);
        DrawVecLine(lp, cp);
    }

    /// <summary>
    /// Draws each side as its Bezier curves rather than the sampled path; the sides are drawn
    /// independently, so their order does not have to follow the outline.
    /// </summary>
    public static void DrawPiece(Texture2D target, JigsawPiece p, float multiplier, int offsetX = 0, int offsetY = 0)
    {
        JigsawDrawing.target = target;
        JigsawDrawing.multiplier = multiplier;
        JigsawDrawing.offsetX = offsetX;
        JigsawDrawing.offsetY = offsetY;

        if (p.left.plug != null)
        {
            DrawBezierSection(p.left.side, 0.0f, p.left.plugStart);
            DrawBezier(p.left.plug.c1);
            DrawBezier(p.left.plug.c2);
            DrawBezier(p.left.plug.c3);
            DrawBezier(p.left.plug.c4);
            DrawBezierSection(p.left.side, p.left.plugEnd, 1.0f);
        }
        else
        {
            DrawBezier(p.left.side);
        }
        if (p.right.plug != null)
        {
            DrawBezierSection(p.right.side, 0.0f, p.right.plugStart);
            DrawBezier(p.right.plug.c1);
            DrawBezier(p.right.plug.c2);
            DrawBezier(p.right.plug.c3);
            DrawBezier(p.right.plug.c4);
            DrawBezierSection(p.right.side, p.right.plugEnd, 1.0f);
        }
        else
        {
            DrawBezier(p.right.side);
        }
        if (p.top.plug != null)
        {
            DrawBezierSection(p.top.side, 0.0f, p.top.plugStart);
            DrawBezier(p.top.plug.c1);
            DrawBezier(p.top.plug.c2);
            DrawBezier(p.top.plug.c3);
            DrawBezier(p.top.plug.c4);
            DrawBezierSection(p.top.side, p.top.plugEnd, 1.0f);
        }
        else
        {
            DrawBezier(p.top.side);
        }
        if (p.bottom.plug != null)
        {
            DrawBezierSection(p.bottom.side, 0.0f, p.bottom.plugStart);
            DrawBezier(p.bottom.plug.c1);
            DrawBezier(p.bottom.plug.c2);
            DrawBezier(p.bottom.plug.c3);
            DrawBezier(p.bottom.plug.c4);
            DrawBezierSection(p.bottom.side, p.bottom.plugEnd, 1.0f);
        }
        else
        {
            DrawBezier(p.bottom.side);
        }

    }
}
