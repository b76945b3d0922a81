using System;
using Base.Controller;
using Base.Controller.Events;

namespace VisualizationDebug.WalkThrough.Blocks
{
    /// <summary>
    /// Finish tile: the ship's first touch queues "WTLevelFinishVictory" through the operative
    /// store, because the victory tears the level down and must not run inside the map's loop. It
    /// never stops the ship.
    /// </summary>
    [Serializable]
    class WTBlockFinishPoint : WTMapObject
    {
        bool reached = false;

        public override bool GetCollision(int x, int y, int dX, int dY)
        {
            if (!reached && base.GetCollision(x, y, dX, dY))
            {
                reached = true;
                _controller.AddToOperativeStore(this, StoredEventEventArgs.Stored("WTLevelFinishVictory", this, EventArgs.Empty));
            }
            return false;
        }

        public override void Reset(TController controller, bool global)
        {
            base.Reset(controller, global);
            reached = false;
        }
    }
}
