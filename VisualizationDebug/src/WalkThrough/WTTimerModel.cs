/*
 * SetEvents resets the time and the pause flag before subscribing, so a model that is linked again
 * starts from zero and unpaused. ClearLinks removes the same five handlers and drops the
 * controller.
 */
using System;
using Base.Controller;
using Base.Controller.Events;
using Base.Model;

namespace VisualizationDebug.WalkThrough
{
    /// <summary>
    /// Level time: one loop interval per "WTBeginLoop" while not paused, sent to the HUD as
    /// "WTMapTime" and written into "WTLevelTimerValueGet"; a restart sets it back to zero.
    /// </summary>
    class WTTimerModel : TModelObject
    {
        TController _controller;
        /// <summary>
        /// WTPause sets this flag and WTUnPause clears it. While it is set, Tick neither adds time
        /// nor sends WTMapTime.
        /// </summary>
        bool paused;

        public TimeSpan Time { get; private set; }

        public override void SetEvents(TController controller)
        {
            _controller = controller;
            Time = TimeSpan.Zero;
            paused = false;
            _controller.AddEventHandler("WTBeginLoop", Tick);
            _controller.AddEventHandler("WTLevelTimerValueGet", TimerValueGet);
            _controller.AddEventHandler("WTPause", WTPaused);
            _controller.AddEventHandler("WTUnPause", WTUnPaused);
            _controller.AddEventHandler("WTLevelFinishRestart", LevelFinishRestart);
        }

        public override void ClearLinks()
        {
            _controller.RemoveEventHandler("WTBeginLoop", Tick);
            _controller.RemoveEventHandler("WTLevelTimerValueGet", TimerValueGet);
            _controller.RemoveEventHandler("WTPause", WTPaused);
            _controller.RemoveEventHandler("WTUnPause", WTUnPaused);
            _controller.RemoveEventHandler("WTLevelFinishRestart", LevelFinishRestart);
            _controller = null;
        }

        void Tick(object sender, EventArgs e)
        {
            if (paused) return;
            // Time grows by a fixed step per loop, not by measured wall time. If LoopInterval were
            // 20, fifty ticks would add exactly one second, however slowly the frames actually
            // came.
            Time += TimeSpan.FromMilliseconds(TController.LoopInterval);
            _controller.StartEvent("WTMapTime", this, TimeSpanEventArgs.Send(Time));
        }

        /// <summary>
        /// Answers by writing into the caller's argument. The sender must pass a TimeSpanEventArgs
        /// and read its Time once StartEvent returns.
        /// </summary>
        void TimerValueGet(object sender, EventArgs e)
        {
            ((TimeSpanEventArgs)e).Time = Time;
        }

        void WTPaused(object sender, EventArgs e)
        {
            paused = true;
        }

        void WTUnPaused(object sender, EventArgs e)
        {
            paused = false;
        }

        void LevelFinishRestart(object sender, EventArgs e)
        {
            // Only the time is reset. The pause flag keeps its value, and no WTMapTime is sent
            // until the next unpaused tick.
            Time = TimeSpan.Zero;
        }
    }
}
