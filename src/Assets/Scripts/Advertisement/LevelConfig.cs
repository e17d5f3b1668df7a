/// <summary>
/// Plain data for one level: a goal, board width and height, and maxPieceIndex.
/// </summary>
public class LevelConfig {

    public int goal;
    public int boardWidth;
    public int boardHeight;
    public int maxPieceIndex;
}
