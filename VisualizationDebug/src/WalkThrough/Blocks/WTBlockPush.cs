/*
 * Map object that pushes the ship away instead of blocking it. GetCollision always reports no
 * collision. When the point is within 60 pixels of the block, it starts WTPlayerShipPush with an
 * offset along the line from the block to the point.
 */
using Base.Controller.Events;

namespace VisualizationDebug.WalkThrough.Blocks
{
    [System.Serializable]
    internal class WTBlockPush : WTMapObject
    {
        public WTBlockPush()
        {
        }

        override public bool GetCollision(int x, int y, int dX, int dY)
        {
            // дельта координат
            int dx = x - mapCoordX;
            int dy = y - mapCoordY;

            // длина от центра к объекту
            double length = System.Math.Sqrt(dx * dx + dy * dy);
            if (length < 60)
            {
                // пиксели на которые сдвигаем корабль
                double pixels = (60 - length) / 60.0;
                // The push fraction falls from 1 at the centre to 0 at 60. For dx = 30 and dy = 0,
                // length 30 gives 0.5, so pushX = (int)(0.5 * 30 / 2) = 7 and pushY = 0.
                int pushX = (int)(pixels * dx / 2);
                int pushY = (int)(pixels * dy / 2);

                // сдвиг корабля
                _controller.StartEvent("WTPlayerShipPush", this, PointEventArgs.Set(pushX, pushY));
            }

            return false;
        }
    }
}
