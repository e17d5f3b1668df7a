/*
 * A piece builder whose per-piece hook only logs the piece name and adds no components.
 */
using UnityEngine;

public class JigsawPieceFactory : PieceFactory
{
    protected override void AddComponents(int pieceId, GameObject input)
    {
        Debug.Log("Add components to " + input.name);
    }
}
