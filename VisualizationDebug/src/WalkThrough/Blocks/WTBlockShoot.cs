using System;
using Base.Controller.Events;

namespace VisualizationDebug.WalkThrough.Blocks
{
    /// <summary>
    /// Turret bullet: moves Speed pixels along its direction on every map tick. When its time to
    /// live runs out it asks the map to drop it through the operative store, since removing it
    /// inside the map's own loop over its blocks would break that loop.
    /// </summary>
    [Serializable]
    class WTBlockShoot : WTMapObject
    {
        const int Speed = 4;
        int dirX;
        int dirY;
        int ttl;

        public void Init(int directionX, int directionY, int timeToLive)
        {
            dirX = directionX;
            dirY = directionY;
            ttl = timeToLive;
        }

        public override void work()
        {
            offsetX += dirX * Speed;
            offsetY += dirY * Speed;
            ttl--;
            if (ttl == 0)
            {
                _controller.AddToOperativeStore(this, StoredEventEventArgs.Stored("WTBlockDel", this, WTMapObjectEventArgs.send(this)));
            }
        }
    }
}
