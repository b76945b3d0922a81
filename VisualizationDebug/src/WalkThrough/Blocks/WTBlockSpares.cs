/*
 * Two map block types react to the ship touching them, and neither ever counts as solid, because
 * each GetCollision returns false. A spare turns itself Decorative and raises WTSpareGet once. It
 * stays collected until a global Reset restores it. A checkpoint raises WTBlockCheckPointSet with
 * its map position and then ignores contact. It does so until a stored event sent three seconds
 * later reaches UnPause with the same block as sender.
 */
using System;
using System.Windows.Forms;
using Base.Controller;
using Base.Controller.Events;

namespace VisualizationDebug.WalkThrough.Blocks
{
    [Serializable]
    class WTBlockSpares : WTMapObject
    {
        bool view = false;
        public void Init()
        {
            view = true;
        }

        public override bool GetCollision(int x, int y, int dX, int dY)
        {
            // Once collected, the type is Decorative, so later calls skip the check and WTSpareGet
            // fires only once per global reset.
            if (typeBlock != WTTypeBlocks.Decorative)
            {
                if (base.GetCollision(x, y, dX, dY))
                {
                    typeBlock = WTTypeBlocks.Decorative;
                    _controller.StartEvent("WTSpareGet", this, System.EventArgs.Empty);
                }
            }
            return false;
        }


        public override void Reset(TController controller, bool global)
        {
            base.Reset(controller, global);
            // Only a global reset, as done by the map's Load and Save, turns a collected spare
            // back into Spare. A non-global reset leaves it collected.
            if (global)
            {
                typeBlock = WTTypeBlocks.Spare;
            }
        }

    }

    [Serializable]
    class WTBlockCheckPoint : WTMapObject
    {
        public void Init()
        {
            // The initial UnPause call passes this block as sender, so the block starts unblocked.
            _controller.AddEventHandler("WTBlockCheckPointUnPause", UnPause);
            UnPause(this, EventArgs.Empty);
        }
        void UnPause(object sender, EventArgs e)
        {
            // Every checkpoint subscribes to the same event name. The sender check makes the
            // stored event unblock only the checkpoint that scheduled it.
            if (sender == this) blocking = false;
        }
        bool blocking = false;
        public override bool GetCollision(int x, int y, int dX, int dY)
        {
            if (blocking) return false;
            if (base.GetCollision(x, y, dX, dY))
            {
                _controller.StartEvent("WTBlockCheckPointSet", this, PointEventArgs.Set(mapCoordX, mapCoordY));
                // While blocking is true, contact is ignored, so a ship resting on the checkpoint
                // does not raise the set event again every tick.
                blocking = true;
                _controller.AddToStore(this, StoredEventEventArgs.StoredSeconds(3, "WTBlockCheckPointUnPause", this, EventArgs.Empty));
            }
            return false;
        }

        public override void Delete()
        {
            // The handler is removed before the base Delete, so the controller stops calling
            // UnPause on a deleted block.
            _controller.RemoveEventHandler("WTBlockCheckPointUnPause", UnPause);
            base.Delete();
        }
    }

}
