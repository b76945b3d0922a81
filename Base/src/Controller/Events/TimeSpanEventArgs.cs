using System;

namespace Base.Controller.Events
{
    /// <summary>
    /// Carries a time span; a handler may write its answer into Time ("WTLevelTimerValueGet").
    /// </summary>
    public class TimeSpanEventArgs : EventArgs
    {
        public TimeSpan Time { get; set; }

        public static TimeSpanEventArgs Send(TimeSpan time)
        {
            return new TimeSpanEventArgs { Time = time };
        }
    }
}
