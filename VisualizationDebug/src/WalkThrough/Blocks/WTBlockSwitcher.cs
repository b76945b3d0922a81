/*
 * Acts as a map switch that the ship passes through, toggling an open/closed state on contact. It
 * announces the new state as "WTBlockSwitchOpen" plus its code, so blocks listening to the same
 * code follow it. After each toggle the switch ignores collisions until a stored
 * "WTBlockSwitchUnPause" event for its code arrives one second later. Reset re-runs Init with the
 * original state.
 */
using System;
using Base.Controller;
using Base.Controller.Events;
using VisualizationDebug.WalkThrough;

namespace VisualizationDebug.WalkThrough.Blocks
{
    [Serializable]
    internal class WTBlockSwitcher : WTMapObject
    {
        private bool _initState;
        private bool pause = false;
        private bool SwitchOpen;
        public int CodeNum { get; private set; }

        public void Init(int code, bool initState)
        {
            _initState = initState;
            // Set to the opposite of the wanted state, because the Switch call below flips it back
            // and broadcasts the starting state.
            SwitchOpen = !initState;
            CodeNum = code;
            _controller.AddEventHandler("WTBlockSwitchUnPause" + CodeNum, UnPause);
            Switch();
        }

        private void UnPause(object sender, EventArgs e)
        {
            pause = false;
        }

        public override bool GetCollision(int x, int y, int dX, int dY)
        {
            if (pause)
                return false;
            // Always returns false, so the switch never blocks movement. A hit only toggles the
            // switch and queues WTBlockSwitchChanged.
            if (base.GetCollision(x, y, dX, dY))
            {
                Switch();
                _controller.AddToOperativeStore(this, StoredEventEventArgs.Stored("WTBlockSwitchChanged", this, EventArgs.Empty));
            }
            return false;
        }

        private void Switch()
        {
            SwitchOpen = !SwitchOpen;
            pause = true;
            // Schedules the unpause one second later. Until it fires, GetCollision returns early,
            // so one pass over the switch toggles it only once.
            _controller.AddToStore(this, StoredEventEventArgs.StoredSeconds(1, "WTBlockSwitchUnPause" + CodeNum,this,EventArgs.Empty));
            _controller.AddToOperativeStore(this, StoredEventEventArgs.Stored("WTBlockSwitchOpen" + CodeNum, this, BooleanEventArgs.Send(SwitchOpen)));
        }

        public override void Reset(TController controller, bool global)
        {
            base.Reset(controller, global);
            Init(CodeNum, _initState);
        }

        public override void Delete()
        {
            _controller.RemoveEventHandler("WTBlockSwitchUnPause" + CodeNum, UnPause);
            base.Delete();
        }
    }
}
