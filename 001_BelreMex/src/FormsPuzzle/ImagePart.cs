using System.IO;
using Xamarin.Forms;

namespace BelreMex.FormsPuzzle
{
    /// <summary>
    /// One puzzle piece: its picture, place in the grid, neighbours and state on the board.
    /// </summary>
    public class ImagePart
    {
        /// <summary>1-based, row by row</summary>
        public int id;
        public Stream stream;
        public int col, row;
        public int randomPosition;
        public float width, height;
        /// <summary>Neighbour ids; 0 is the puzzle's edge</summary>
        public int topPart, bottomPart, leftPart, rightPart;
        public Rectangle rect;
        public double posX, posY;
        public bool topAttached, bottomAttached, leftAttached, rightAttached;
        public PuzzleRect separation;
        public bool collisionChecked;
        public bool isFixed;
        public bool attachUpdated;
        public Image image;
    }
}
