using System;

namespace VisualizationDebug.WalkThrough.Blocks
{
    /// <summary>
    /// Start tile: the ship is put here, so it never stops the ship.
    /// </summary>
    [Serializable]
    class WTBlockStartPoint : WTMapObject
    {
        public override bool GetCollision(int x, int y, int dX, int dY)
        {
            return false;
        }
    }
}
