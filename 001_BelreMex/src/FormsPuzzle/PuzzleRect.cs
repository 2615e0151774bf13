namespace BelreMex.FormsPuzzle
{
    /// <summary>
    /// A value for each side of a piece.
    /// </summary>
    public class PuzzleRect
    {
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int Left { get; set; }
    }
}
