using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Base.Controller.Events
{
    /// <summary>
    /// The keys and mouse buttons down in this loop tick (mouse buttons as Keys.LButton,
    /// Keys.RButton), and the cursor in client coordinates. KeyboardClear empties it, so handlers
    /// later in the same dispatch no longer see the press.
    /// </summary>
    public class InputEventArgs : EventArgs
    {
        private readonly HashSet<Keys> _keys;

        public int cursorX { get; private set; }
        public int cursorY { get; private set; }

        internal InputEventArgs(HashSet<Keys> keys, int x, int y)
        {
            _keys = keys;
            cursorX = x;
            cursorY = y;
        }

        public bool IsKeyPressed(Keys key)
        {
            return _keys.Contains(key);
        }

        internal void Clear()
        {
            _keys.Clear();
        }
    }
}
