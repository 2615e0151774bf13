namespace BelreMex.FormsPuzzle
{
    /// <summary>
    /// A piece's mask and the ids of its neighbours.
    /// </summary>
    public class PuzzleElement
    {
        public string MaskPath { get; set; }
        public PuzzleRect Parts { get; set; }
    }
}
