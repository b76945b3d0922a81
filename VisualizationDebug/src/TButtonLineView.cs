/*
 * Draws a clickable button as a 2-pixel bar along the bottom of its box, yellow while hovered and
 * green otherwise, with an optional hint. Init stores the event name and texts, subscribes to
 * Keyboard and Cursor, and loads the click sound; ClearLinks removes those subscriptions. Cursor
 * moves update the hover flag, and a left click while hovered plays the sound and raises the
 * configured event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.View;

namespace VisualizationDebug
{
    class TButtonLineView : TViewObject
    {
        string _eventName;
        protected TController _controller;
        protected string _caption;
        protected string _hint;
        /// <summary>
        /// Hover state, reset by Init and updated by CursorMoved; both clicking and drawing depend
        /// on it.
        /// </summary>
        bool _mouseOver = false;
        public TButtonLineView(TController controller)
            : base(controller)
        {
            _controller = controller;
        }

        void Keyboard(object sender, InputEventArgs e)
        {
            // An undrawable button or one on a hidden layer ignores clicks even when the cursor is
            // over its area.
            if (!CanDraw) return;
            if (!LayerVisible) return;
            if (e.IsKeyPressed(Keys.LButton))
            {
                if (_mouseOver)
                {
                    // The keyboard state is cleared first, then the click sound starts ahead of
                    // the button's own event, which carries EventArgs.Empty.
                    _controller.KeyboardClear();
                    _controller.StartEvent("SoundStart", this, MessageEventArgs.Msg("WTSoundButtonPressed"));
                    _controller.StartEvent(_eventName, this, EventArgs.Empty);
                }
            }

        }

        /// <summary>
        /// Must run before the button reacts, because it subscribes the handlers and registers the
        /// sound that Keyboard plays under the WTSoundButtonPressed key.
        /// </summary>
        public void Init(string eventName, string caption, string hint)
        {
            _mouseOver = false;
            _eventName = eventName;
            _caption = caption;
            _hint = hint;
            _controller.AddEventHandler("Keyboard", KeyboardEH);
            _controller.AddEventHandler("Cursor", CursorMovedEH);
            _controller.StartEvent("SoundLoad", this, SoundLinkEventArgs.Link("WTSoundButtonPressed", "Resources/button.wav"));
        }

        public override void ClearLinks()
        {
            _controller.RemoveEventHandler("Keyboard", KeyboardEH);
            _controller.RemoveEventHandler("Cursor", CursorMovedEH);
            _controller = null;
        }

        void CursorMovedEH(object o, EventArgs args) { CursorMoved(o, args as PointEventArgs); }
        void KeyboardEH(object o, EventArgs args) { Keyboard(o, args as InputEventArgs); }

        void CursorMoved(object sender, PointEventArgs point)
        {
            Point p = point.Pt;

            // Strict comparisons exclude the border: with X = 100 and Width = 50, cursor x from
            // 101 to 149 counts as over, while 100 and 150 do not.
            bool over = (this.X < p.X && p.X < this.X + Width && this.Y < p.Y && p.Y < this.Y + Height);
            if (over != _mouseOver)
            {
                _mouseOver = over;
            }
        }

        protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
        {
            if (_mouseOver) visualizationProvider.SetColor(Color.Yellow);
            else visualizationProvider.SetColor(Color.Green);
            visualizationProvider.RotateReset();
            visualizationProvider.Box(this.X, this.Y + Height - 2, Width, 2);
            if (_hint != "" && _mouseOver)
            {
                visualizationProvider.SetColor(Color.DarkGray);
                // The hint is printed twice, first in dark gray one pixel right and down, then in
                // light yellow, giving a drop shadow.
                visualizationProvider.Print(this.X + 10 + 1, this.Y + Height - 5+1, _hint);
                visualizationProvider.SetColor(Color.LightYellow);
                visualizationProvider.Print(this.X + 10, this.Y + Height - 5, _hint);
            }

        }
    }
}
