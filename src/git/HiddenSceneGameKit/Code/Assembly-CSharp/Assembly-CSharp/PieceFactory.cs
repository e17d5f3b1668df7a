/*
 * Base class that builds one GameObject per piece of an IShapeFactory. Initialize must run first:
 * it stores the shape source, materials and parent, and creates a MeshFactory set to the piece
 * depth and image scale. CreatePieces then gives each piece a renderer and a generated mesh,
 * places it under the parent at the centre offset returned with the mesh, and calls the
 * AddComponents hook that subclasses override.
 */
using UnityEngine;



public abstract class PieceFactory
{
    protected IShapeFactory ShapeFactory;
	protected MeshFactory MeshFactory;
    protected Material[] SharedMaterials;
    protected Transform Parent;

    protected PieceFactory()
    {
    }

    public void Initialize(IShapeFactory shapeFactory, float pieceDepth, float imageWidth, float imageHeight, Material[] sharedMaterials, Transform parent)
    {
        ShapeFactory = shapeFactory;
        Parent = parent;
        SharedMaterials = sharedMaterials;
        MeshFactory = new MeshFactory();
        MeshFactory.depth = pieceDepth;
        MeshFactory.SetMeshScale(imageWidth, imageHeight);
    }

    public GameObject[] CreatePieces()
    {
        int pieceCount = ShapeFactory.GetPieceCount();
        GameObject[] pieces = new GameObject[pieceCount];
        for (int pieceId = 0; pieceId < pieceCount; pieceId++)
        {
            var piece = new GameObject("Piece " + pieceId);
            piece.AddComponent<MeshRenderer>().sharedMaterials = SharedMaterials;
            Vector2 centerOffset;
            piece.AddComponent<MeshFilter>().mesh = MeshFactory.CreateMeshFromShapeFactory(ShapeFactory, pieceId, out centerOffset);
            piece.transform.parent = Parent;
            piece.transform.localPosition = new Vector3(centerOffset.x, centerOffset.y, 0);
            // The hook runs after the mesh, parent and position are set, so components it adds see
            // the finished piece.
            AddComponents(pieceId, piece);
            pieces[pieceId] = piece;
        }
        return pieces;
    }

    protected virtual void AddComponents(int pieceId, GameObject input)
    {
    }
}
