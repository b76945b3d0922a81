using System;

namespace Base.Controller.Events
{
    /// <summary>
    /// Carries one number. Handlers may write an answer back with Set, so the sender reads i after
    /// the event ("WTScoreGet", "WTRocketGetMaxRadius").
    /// </summary>
    public class IntegerEventArgs : EventArgs
    {
        public int i { get; private set; }

        public static IntegerEventArgs Send(int value)
        {
            return new IntegerEventArgs { i = value };
        }

        public void Set(int value)
        {
            i = value;
        }
    }
}
