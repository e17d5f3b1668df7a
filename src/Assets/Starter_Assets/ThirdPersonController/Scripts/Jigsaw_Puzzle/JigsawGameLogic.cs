/*
 * Builds the jigsaw when the object starts, or again on demand from the component's context menu.
 * A seeded grid is built from the image size, piece counts, rotation and skew. A shape factory
 * then turns that grid into piece outlines, which are debug-drawn at this object's position. A
 * piece factory then uses those outlines, with the depth, size and materials, to create the pieces
 * under this transform.
 */
using UnityEngine;

public class JigsawGameLogic : MonoBehaviour
{
    public Material[] PieceMaterials;
    public float PieceDepth = 0.8f;
    public float ImageWidth = 10f;
    public float ImageHeight = 10f;
    public int PiecesH = 5;
    public int PiecesV = 5;
    public int SideSmoothness = 3;
    public int PlugSteps = 14;
    public float JigsawPieceRotation = 0.4f;
    public float JigsawPieceSkew = 0.1f;
    public uint JigsawSeed = 12;
    
    private void Start()
    {
        CreatePieces();
    }

    /// <summary>
    /// The attribute lets this run again from the inspector, so changed field values can be tried
    /// without restarting.
    /// </summary>
    [ContextMenu("Recreate Pieces")]
    private void CreatePieces()
    {
        // Create jigsaw grid to generate consistent grid structure used for all jigsaw shapes
        JigsawGrid jigsawGrid = new JigsawGrid(PiecesH, PiecesV, ImageWidth, ImageHeight, JigsawPieceRotation, JigsawPieceSkew, JigsawSeed);
        IShapeFactory shapeFactory = new JigsawShapeFactory(jigsawGrid, SideSmoothness, PlugSteps);
        ShapeFactoryDebugger.DebugDrawShapeFactory(shapeFactory, ImageWidth, ImageHeight, transform.position);
        
        // Creates all the jigsaw pieces using the shape factory
        PieceFactory pieceFactory = new JigsawPieceFactory();
        // Initialize must come before CreatePieces, since it hands the piece factory the shape
        // source and settings it builds from.
        pieceFactory.Initialize(shapeFactory, PieceDepth, ImageWidth, ImageHeight, PieceMaterials, transform);
        pieceFactory.CreatePieces();
    }
}
