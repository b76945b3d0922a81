/*
 * Event arguments that carry one WTTextViewLine. Send passes the given view time, SendTo passes 0,
 * and both pass false as the line's last argument.
 */
using System;
using System.Drawing;

namespace VisualizationDebug.WalkThrough
{
    class WTTextViewEventArgs : EventArgs
    {
        public WTTextViewLine Line;

        public static WTTextViewEventArgs Send(Color color, string msg, int timeToView)
        {
            WTTextViewEventArgs e = new WTTextViewEventArgs();
            e.Line = new WTTextViewLine(color, msg, timeToView, false);
            return e;
        }

		public static WTTextViewEventArgs SendTo(Color color, string msg)
		{
			WTTextViewEventArgs e = new WTTextViewEventArgs();
			e.Line = new WTTextViewLine(color, msg, 0, false);
			return e;
		}

    }
}
