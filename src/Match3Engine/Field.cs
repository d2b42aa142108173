/*
 * Stores a level's board as per-cell arrays of width by height, allocated empty by the constructor
 * and then filled by FieldAssistant.CreateField as it builds the slots, walls, chips and items.
 */
namespace Match3Engine
{
    /// <summary>The layout of a level's board: one map a layer, indexed [x, y].</summary>
    public class Field
    {
        public int width, height;
        public bool[,] slots;
        /// <summary>
        /// wallsV marks a wall on a cell's right side and wallsH one on its top; CanMakeSwap reads
        /// the lower-index cell of a pair.
        /// </summary>
        public bool[,] wallsV, wallsH;
        public int[,] chips, blocks, lockchip, honey, jellies, photo, snails, transporters;

        public Field(int width, int height)
        {
            this.width = width;
            this.height = height;
            slots = new bool[width, height];
            wallsV = new bool[width, height];
            wallsH = new bool[width, height];
            chips = new int[width, height];
            blocks = new int[width, height];
            lockchip = new int[width, height];
            honey = new int[width, height];
            jellies = new int[width, height];
            photo = new int[width, height];
            snails = new int[width, height];
            transporters = new int[width, height];
        }
    }
}
