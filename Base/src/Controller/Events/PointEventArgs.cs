using System;
using System.Drawing;

namespace Base.Controller.Events
{
    /// <summary>
    /// Carries one point. The provider rewrites a cursor point in place with SetCoord.
    /// </summary>
    public class PointEventArgs : EventArgs
    {
        public Point Pt { get; private set; }

        public static PointEventArgs Set(int x, int y)
        {
            return new PointEventArgs { Pt = new Point(x, y) };
        }

        public void SetCoord(Point point)
        {
            Pt = point;
        }
    }
}
