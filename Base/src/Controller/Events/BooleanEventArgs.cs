/*
 * Carries one boolean through a controller event; Send builds it with the value set.
 */
using System;

namespace Base.Controller.Events
{
    public class BooleanEventArgs : EventArgs
    {
        public bool b { get; private set; }

        public static BooleanEventArgs Send(bool value)
        {
            return new BooleanEventArgs { b = value };
        }
    }
}
