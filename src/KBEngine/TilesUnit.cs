namespace KBEngine
{
    /// <summary>
    /// Tile id 5: a crashable block.
    /// </summary>
    public class Tiles_5 : CrashableTile
    {
        public Tiles_5()
        {
        }
    }
}
