namespace Match3Engine
{
    /// <summary>A grid of cells addressed by column and row.</summary>
    public interface IGrid<TCell>
    {
        int Width { get; }
        int Height { get; }
        TCell this[int x, int y] { get; set; }
    }
}
