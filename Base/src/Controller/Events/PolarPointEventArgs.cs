using System;

namespace Base.Controller.Events
{
    /// <summary>
    /// Carries a point in polar form, the angle in radians.
    /// </summary>
    public class PolarPointEventArgs : EventArgs
    {
        public float Radius { get; private set; }
        public float Angle { get; private set; }

        public static PolarPointEventArgs Send(float radius, float angle)
        {
            return new PolarPointEventArgs { Radius = radius, Angle = angle };
        }
    }
}
