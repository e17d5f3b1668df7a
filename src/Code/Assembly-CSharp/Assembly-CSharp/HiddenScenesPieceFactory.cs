/*
 * Extends the generic piece builder for the hidden-scenes game. Each built piece also gets a
 * MeshCollider and a HiddenScenesPiece that is handed its id and the shared gameLogic.
 * CreateBorderlessPieces builds the same mesh objects but skips that hook and leaves each one
 * inactive.
 */
using UnityEngine;

public class HiddenScenesPieceFactory : PieceFactory
{
    public HiddenScenesGameLogic gameLogic;

    protected override void AddComponents(int pieceId, GameObject input)
    {
        input.AddComponent<MeshCollider>();
        input.AddComponent<HiddenScenesPiece>();
        input.GetComponent<HiddenScenesPiece>().Initialize(pieceId, gameLogic);
        // Only piece 0 keeps a non-convex collider; every piece with a positive id is switched to
        // convex.
        if (pieceId > 0)
        {
            input.GetComponent<MeshCollider>().convex = true;
        }
    }

    public GameObject[] CreateBorderlessPieces()
    {
        int pieceCount = ShapeFactory.GetPieceCount();
        GameObject[] pieces = new GameObject[pieceCount];
        for (int pieceId = 0; pieceId < pieceCount; pieceId++)
        {
            // Unlike CreatePieces, this loop never calls AddComponents, so these objects have no
            // collider or HiddenScenesPiece.
            var piece = new GameObject("Piece " + pieceId);
            piece.AddComponent<MeshRenderer>().sharedMaterials = SharedMaterials;
            Vector2 centerOffset;
            piece.AddComponent<MeshFilter>().mesh = MeshFactory.CreateMeshFromShapeFactory(ShapeFactory, pieceId, out centerOffset);
            piece.transform.parent = Parent;
            piece.transform.localPosition = new Vector3(centerOffset.x, centerOffset.y, 0);
            // Each object starts inactive, so the caller must activate it before it is shown.
            piece.SetActive(false);
            
            pieces[pieceId] = piece;
        }
        return pieces;
    }
}
