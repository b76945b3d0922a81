/*
 * Pairs teleport blocks through controller events named "WTBlockTeleport" plus a shared code
 * number. A start block raises that event with its own map position when a collision check comes
 * within 20 units of it. The matching non-start block has subscribed to the event in Init and
 * answers by raising "WTPlayerShipMoveTo". Reset subscribes again through Init, and Delete
 * unsubscribes using the same event name.
 */
using System;
using Base;
using Base.Controller;
using Base.Controller.Events;

namespace VisualizationDebug.WalkThrough.Blocks
{
    [Serializable]
    // внутренний телепорт для пересечения стен
    class WTBlockTeleport : WTMapObject
    {
        /// <summary>
        /// A start block is the trigger; a non-start block is the destination that listens for its
        /// code number.
        /// </summary>
        public bool IsStart = false;

        public WTBlockTeleport()
        {
            CodeNum = 0;
        }

        private int n;
        public int CodeNum
        {
            get { return n; }
            private set { n = value; }
        }

        public void Init(int codeNum, bool isStart)
        {
            CodeNum = codeNum;
            IsStart = isStart;
            if (!IsStart)
            {
                // Only destination blocks subscribe, so a start block never answers its own event.
                _controller.AddEventHandler("WTBlockTeleport" + CodeNum, TeleportTo);
            }
        }

        public override bool GetCollision(int x, int y, int dX, int dY)
        {
            // Collision always reports false, so the block never stops movement; it can only
            // trigger the event.
            if (!IsStart) return false;
            int dx = x - mapCoordX;
            int dy = y - mapCoordY;
            // Straight-line distance from the tested point to the block; an offset of (12, 16)
            // gives exactly 20, which does not trigger.
            double distance = Math.Sqrt(dx*dx + dy*dy);
            if (distance < 20)
            {
                _controller.StartEvent("WTBlockTeleport" + CodeNum, this, PointEventArgs.Set(mapCoordX, mapCoordY));
            }
            return false;
        }

        private void TeleportTo(object sender, EventArgs e)
        {
            PointEventArgs point = e as PointEventArgs;
            if (point != null)
            {
                // Sends this block's position minus the start block's; start (100, 50) and
                // destination (400, 50) give (300, 0).
                _controller.StartEvent("WTPlayerShipMoveTo", this, PointEventArgs.Set(mapCoordX - point.Pt.X, mapCoordY - point.Pt.Y));
            }
        }

        public override void Reset(TController controller, bool global)
        {
            base.Reset(controller, global);
            // Init runs again with the stored values so the handler is registered after the base
            // reset.
            Init(CodeNum, IsStart);
        }

        public override void Delete()
        {
            // The event name is rebuilt from CodeNum, which only Init can set, so it matches the
            // name used when subscribing.
            _controller.RemoveEventHandler("WTBlockTeleport" + CodeNum, TeleportTo);
            base.Delete();
        }


    }
}
