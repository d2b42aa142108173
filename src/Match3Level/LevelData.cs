namespace Match3Level
{
    /// <summary>The root of a level file.</summary>
    public class LevelData
    {
        public FieldData levelData;
    }
}
