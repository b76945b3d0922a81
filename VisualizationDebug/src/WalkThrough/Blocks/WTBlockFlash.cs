/*
 * Makes a map block switch between the Flash and Decorative types, one switch every given number
 * of seconds. Init gives the block a code number from a static counter and registers flash for the
 * event named by that code. It then calls flash once. Each flash call flips the type and stores
 * that event again, delayed by the interval, so the controller calls flash again later. Reset
 * reruns Init with the stored interval.
 */
using Base.Controller.Events;
using System;

namespace VisualizationDebug.WalkThrough.Blocks
{
    [Serializable]
    class WTBlockFlash : WTMapObject
    {
        private bool state = false;

        private int seconds;

        static private int codeNumBase = 0;
        public int codeNum { get; private set; }

        public WTBlockFlash()
        {
            codeNum = 0;
        }

        public void Init(int flashSeconds)
        {
            // A zero code means the block has none yet, so it takes the next counter value. A
            // block that already has one keeps it and raises the counter to at least that value.
            // For example, counter 3 and code 7 set the counter to 7, so the next new block gets
            // 8.
            if (codeNum == 0)
            {
                codeNumBase++;
                codeNum = codeNumBase;
            }
            else
            {
                if (codeNumBase < codeNum)
                {
                    codeNumBase = codeNum;
                }
            }

            // State is reset to false so that the immediate flash call below turns it true and the
            // block starts as Flash.
            state = false;
            seconds = flashSeconds;
            _controller.AddEventHandler("WTBlockFlash" + codeNum, flash);
            flash(this, System.EventArgs.Empty);
        }

        private void flash(object sender, EventArgs e)
        {
            state = !state;
            if (state)
            {
                typeBlock = WTTypeBlocks.Flash;
            }
            else
            {
                typeBlock = WTTypeBlocks.Decorative;
            }

            _controller.AddToStore(this, StoredEventEventArgs.StoredSeconds(seconds, "WTBlockFlash" + codeNum, this, System.EventArgs.Empty));
        }

        override public void Reset(Base.Controller.TController controller, bool global)
        {
            base.Reset(controller, global);
            Init(seconds);
        }

        /// <summary>
        /// Its pending toggle goes too, or it would drive the block reloaded under the same code.
        /// </summary>
        public override void Delete()
        {
            _controller.RemoveEventHandler("WTBlockFlash" + codeNum, flash);
            _controller.RemoveEvent("WTBlockFlash" + codeNum);
            base.Delete();
        }

        public int getCodeNumBase()
        {
            return codeNumBase;
        }
    }
}
