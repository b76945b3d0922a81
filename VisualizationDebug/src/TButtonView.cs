/*
 * A clickable text button drawn on the visualization canvas. Init stores the event name, caption
 * and hint, and subscribes to the controller's "Keyboard" and "Cursor" events. Cursor moves update
 * a hover flag. A left-button press while hovered clears the controller's keyboard state and fires
 * the stored event through the controller. DrawObject reads the same flag to choose colour and
 * caption style, and ClearLinks undoes the subscriptions made in Init and drops the controller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Base;
using Base.View;
using Base.Controller;
using Base.Controller.Events;

namespace VisualizationDebug {
	class TButtonView : TViewObject {

		private string _eventName;
		protected TController _controller;
		protected string _caption;
		protected string _hint;
		/// <summary>
		/// Set only by CursorMoved; it gates both the click in Keyboard and the highlight in
		/// DrawObject.
		/// </summary>
		private bool _mouseOver = false;

		public TButtonView(TController controller)
			: base(controller) {
			_controller = controller;
		}

		private void Keyboard(object sender, InputEventArgs e) {
			if (!CanDraw)
				return;
			if (!LayerVisible)
				return;
			if (e.IsKeyPressed(Keys.LButton)) {
				if (_mouseOver) {
					_controller.KeyboardClear();
					_controller.StartEvent(_eventName, this, EventArgs.Empty);
				}
			}
		}

		public void Init(string eventName, string caption, string hint) {
			_mouseOver = false;
			_eventName = eventName;
			_caption = caption;
			_hint = hint;

			_controller.AddEventHandler("Keyboard", KeyboardEH);
			_controller.AddEventHandler("Cursor", CursorMovedEH);
		}

		public override void ClearLinks() {
			_controller.RemoveEventHandler("Keyboard", KeyboardEH);
			_controller.RemoveEventHandler("Cursor", CursorMovedEH);
			_controller = null;
		}

		private void CursorMovedEH(object o, EventArgs args) {
			CursorMoved(o, args as PointEventArgs);
		}

		private void KeyboardEH(object o, EventArgs args) {
			Keyboard(o, args as InputEventArgs);
		}

		private void CursorMoved(object sender, PointEventArgs point) {
			Point p = point.Pt;
			// Strict comparisons exclude the border: with X = 10 and Width = 100, a cursor at x =
			// 10 or x = 110 is not over the button.
			bool over = (X < p.X && p.X < X + Width) && (Y < p.Y && p.Y < Y + Height);
			if (over != _mouseOver) {
				_mouseOver = over;
			}
		}
		protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view) {
			string caption = " " + _caption + " ";
			// Hovering swaps the padding spaces for brackets, so the caption keeps the same
			// length.
			if (_mouseOver) caption = "[" + _caption + "]";
			if (_mouseOver)
				visualizationProvider.SetColor(System.Drawing.Color.Yellow);
			else
				visualizationProvider.SetColor(System.Drawing.Color.Green);

			visualizationProvider.RotateReset();
			visualizationProvider.Box(X, Y, Width, Height);
			visualizationProvider.Print(X + 10, Y + 10, caption);
			if (_hint != "" && _mouseOver) {
				visualizationProvider.Print(X + 10, Y + Height - 5, _hint);
			}
		}
	}
}
