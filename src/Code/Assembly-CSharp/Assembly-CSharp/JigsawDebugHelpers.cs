/*
 * Draws a jigsaw piece's outline as timed scene-view debug lines. A side without a plug is drawn
 * as one bezier. A side with a plug is drawn as the side curve up to plugStart, then the plug's
 * four curves, then the side curve from plugEnd to 1. Both curve helpers read the shared static
 * color, which DrawPiece sets before it draws anything.
 */
using UnityEngine;

public static class JigsawDebugHelpers
{


    /// <summary>
    /// Samples the curve in t-steps of 0.1 and joins lerp(t) to lerp(t+0.1). Each segment stays
    /// visible for 20 seconds.
    /// </summary>
    public static void DrawBezier(CubicBezier b)
    {
        for(float count = 0; count < 1; count += 0.1f)
        {
            Vector2 s = b.lerp(count);
            Vector2 d = b.lerp(count + 0.1f);
            Debug.DrawLine(new Vector3(s.x,s.y), new Vector3(d.x, d.y), color, 20);
        }
    }

    /// <summary>
    /// Uses the same 0.1 stepping, but the last segment is clamped to end. For example, start 0 and
    /// end 0.35 gives 0–0.1, 0.1–0.2, 0.2–0.3 and 0.3–0.35.
    /// </summary>
    public static void DrawBezierSection(CubicBezier b, float start = 0.0f, float end = 1.0f)
    {
        for (float count = start; count < end; count += 0.1f)
        {
            Vector2 s = b.lerp(count);
            float tEnd = count + 0.1f;
            if (tEnd > end) tEnd = end;
            Vector2 d = b.lerp(tEnd);
            Debug.DrawLine(new Vector3(s.x, s.y), new Vector3(d.x, d.y), color, 20);
        }
    }

    /// <summary>
    /// Shared by both curve helpers; every DrawPiece call overwrites it.
    /// </summary>
    public static Color color = Color.green;

    public static void DrawPiece(JigsawPiece p, Color c)
    {
        // Color.clear means "pick one": a random colour with each channel in 0.5–1, so it stays
        // bright.
        if(c == Color.clear) c = new Color(Random.Range(0.5f, 1.0f), Random.Range(0.5f, 1.0f), Random.Range(0.5f, 1.0f));
        color = c;
        if(p.left.plug != null)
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
