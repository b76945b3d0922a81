/*
 * Makes a map block switch between a solid switcher wall and a decorative block whenever its
 * numbered switch event fires, by comparing the event's boolean with the block's starting state.
 */
using System;
using Base.Controller;
using Base.Controller.Events;

namespace VisualizationDebug.WalkThrough.Blocks
{
    [Serializable]
    class WTBlockSwitchable : WTMapObject
    {
        private bool _initState;
        private int code;
        public int CodeNum
        {
            get { return code; }
            private set { code = value; }
        }

        public void Init(int code, bool initState)
        {
            _initState = initState;
            CodeNum = code;
            // The code is part of the event name, so this block reacts only to its own switch;
            // code 3, for example, listens on WTBlockSwitchOpen3.
            _controller.AddEventHandler("WTBlockSwitchOpen" + CodeNum, SwitchThisEH);
        }

        private void SwitchThisEH(object o, EventArgs args)
        {
            SwitchThis(o, args as BooleanEventArgs);
        }

        private void SwitchThis(object sender, BooleanEventArgs eventArgs)
        {
            // XOR: the block is a wall when the event value differs from the initial state.
            // initState false with b true gives SwitcherWall, and both true gives Decorative.
            if (_initState ^ eventArgs.b) { typeBlock = WTTypeBlocks.SwitcherWall; }
            else { typeBlock = WTTypeBlocks.Decorative; }
        }

        public override void Reset(TController controller, bool global)
        {
            base.Reset(controller, global);
            // Runs Init again with the stored code and state, which registers the switch handler
            // again after the base reset.
            Init(CodeNum, _initState);
        }

        public override void Delete()
        {
            // The handler is removed under the same code-built name that Init used.
            _controller.RemoveEventHandler("WTBlockSwitchOpen" + CodeNum, SwitchThisEH);
            base.Delete();
        }
    }
}
