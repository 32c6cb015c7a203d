/// <summary>
/// A plain pair of integer coordinates; its default is (0, 0).
/// </summary>
public struct GridPoint {
    public int X, Y;
    public GridPoint(int x, int y) { this.X = x; this.Y = y; }
}
