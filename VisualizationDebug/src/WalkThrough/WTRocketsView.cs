/*
 * Draws the round rocket arena and answers the controller's rocket events. The rocket list arrives
 * through "WTSynchronizeRockets" and is redrawn each frame by turning each rocket's polar position
 * around the canvas centre into screen coordinates. A left click is converted to polar coordinates
 * around the same centre and sent as "WTRocketStart". Init sets that centre and the maximum radius
 * that "WTRocketGetMaxRadius" reports. Pause and unpause events drop and restore the keyboard
 * subscription, and ClearLinks removes every handler the constructor added.
 */
using System.Drawing;
using System.Windows.Forms;
using Base;
using Base.View;
using Base.Controller;
using System;
using Base.Controller.Events;
using System.Collections.Generic;
using VisualizationDebug.WalkThrough.Blocks;

namespace VisualizationDebug.WalkThrough {
	class WTRocketsView : TViewObject {
		private TController _controller;
		/// <summary>
		/// Canvas centre that all polar positions are measured from; set in Init.
		/// </summary>
		private int cX = 0, cY = 0;
		private List<WTRocketModel> Rockets;
		private int rocketsCount = 0;
		private double angle;
		private double radius;
		/// <summary>
		/// Largest usable radius, 50 pixels inside the nearer canvas edge.
		/// </summary>
		private int minR;
		private Point _cursor;
		private double a1p, a1m, a2p, a2m;

		public WTRocketsView(TController controller)
			: base(controller) {
			_controller = controller;
			_controller.AddEventHandler("WTSynchronizeRockets", SynchronizeRocketsEH);

			_controller.AddEventHandler("Keyboard", keyboardEH);
			_controller.AddEventHandler("Cursor", cursorEH);
			_controller.AddEventHandler("WTRocketGetMaxRadius", RocketGetMaxRadiusEH);
			_controller.AddEventHandler("WTRocketSetAutoAngles1", RocketSetAutoAngles1EH);
			_controller.AddEventHandler("WTRocketSetAutoAngles2", RocketSetAutoAngles2EH);
			_controller.AddEventHandler("WTRocketRCount", RocketRCountEH);
			_controller.AddEventHandler("WTPause", WTPaused);
			_controller.AddEventHandler("WTUnPause", WTUnPaused);
		}

		public override void ClearLinks() {
			_controller.RemoveEventHandler("WTSynchronizeRockets", SynchronizeRocketsEH);

			_controller.RemoveEventHandler("Keyboard", keyboardEH);
			_controller.RemoveEventHandler("Cursor", cursorEH);
			_controller.RemoveEventHandler("WTRocketGetMaxRadius", RocketGetMaxRadiusEH);
			_controller.RemoveEventHandler("WTRocketSetAutoAngles1", RocketSetAutoAngles1EH);
			_controller.RemoveEventHandler("WTRocketSetAutoAngles2", RocketSetAutoAngles2EH);
			_controller.RemoveEventHandler("WTRocketRCount", RocketRCountEH);
			_controller.RemoveEventHandler("WTPause", WTPaused);
			_controller.RemoveEventHandler("WTUnPause", WTUnPaused);
			_controller = null;
		}

		private void cursorEH(object o, EventArgs args) {
			cursor(o, args as PointEventArgs);
		}

		private void cursor(object sender, PointEventArgs p) {
			_cursor = p.Pt;
		}

		private void WTUnPaused(object sender, EventArgs e) {
			_controller.AddEventHandler("Keyboard", keyboardEH);
		}

		/// <summary>
		/// While paused, no clicks reach keyboard; WTUnPaused adds the same handler back.
		/// </summary>
		private void WTPaused(object sender, EventArgs e) {
			_controller.RemoveEventHandler("Keyboard", keyboardEH);
		}

		private void keyboardEH(object o, EventArgs args) {
			keyboard(o, args as InputEventArgs);
		}

		private void RocketRCountEH(object o, EventArgs args) {
			RocketRCount(o, args as IntegerEventArgs);
		}

		private void RocketSetAutoAngles2EH(object o, EventArgs args) {
			RocketSetAutoAngles2(o, args as PolarPointEventArgs);
		}

		private void RocketSetAutoAngles1EH(object o, EventArgs args) {
			RocketSetAutoAngles1(o, args as PolarPointEventArgs);
		}

		private void RocketGetMaxRadiusEH(object o, EventArgs args) {
			RocketGetMaxRadius(o, args as IntegerEventArgs);
		}

		private void SynchronizeRocketsEH(object o, EventArgs args) {
			SynchronizeRockets(o, args as WTRocketsEventArgs);
		}

		private void RocketRCount(object sender, IntegerEventArgs iea) {
			rocketsCount = iea.i;
		}

		private void RocketSetAutoAngles1(object sender, PolarPointEventArgs pea) {
			a1p = pea.Radius;
			a1m = pea.Angle;
		}

		private void RocketSetAutoAngles2(object sender, PolarPointEventArgs pea) {
			a2p = pea.Radius;
			a2m = pea.Angle;
		}

		/// <summary>
		/// Answers the query by storing minR in the passed IntegerEventArgs.
		/// </summary>
		private void RocketGetMaxRadius(object sender, IntegerEventArgs integerEventArgs) {
			integerEventArgs.Set(minR);
		}

		private void keyboard(object sender, InputEventArgs inp) {
			if (inp.IsKeyPressed(Keys.LButton)) {
				// Cursor position relative to the centre. Atan2 then gives the angle in -π..π
				// radians with y growing downward; for example, a click 30 right of and 40 below
				// the centre gives r = 50 and a ≈ 0.93.
				int x = inp.cursorX - cX;
				int y = inp.cursorY - cY;

				double r = Math.Sqrt(x * x + y * y);
				double a = Math.Atan2(y, x);
				angle = a;
				radius = r;
				_controller.StartEvent("WTRocketStart", this, PolarPointEventArgs.Send((float)r, (float)a));
			}
		}
		private void SynchronizeRockets(object sender, WTRocketsEventArgs wtRocketsEventArgs) {
			this.Rockets = wtRocketsEventArgs._rockets;
		}
		public override void Init(TVisualizationProvider visualizationProvider) {
			// The centre is shifted 8 pixels right of the canvas middle. On an 800x600 canvas this
			// gives cX = 408, cY = 300 and minR = 250.
			cX = visualizationProvider.CanvasWidth / 2 + 8;
			cY = visualizationProvider.CanvasHeight / 2;
			minR = Math.Min(cX, cY) - 50;

		}
		protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view) {
			visualizationProvider.DrawTexture(cX, cY, "WTBGRound");
			visualizationProvider.SetColor(90, 130, 90);
			foreach (WTRocketModel rocket in this.Rockets) {
				var rA = rocket.PolarAngleRad;
				var rR = rocket.PolarRadius;

				// Polar to screen offset: radius 100 at angle π/2 gives (0, 100), which is drawn
				// at (cX, cY + 100).
				var rx = Convert.ToInt32((rR) * Math.Cos(rA));
				var ry = Convert.ToInt32((rR) * Math.Sin(rA));

				bool isExploding = rocket.RocketState == WTRocketStates.Explode;

				if (rocket.isPlayerRocket) {
					visualizationProvider.SetColor(90, 130, 90);
					// Textures are turned by the rocket's angle in degrees, +90 for the player and
					// -90 for enemies, so at π/2 the player is turned 180 and an enemy 0.
					visualizationProvider.Rotate((int)((rA * 180) / Math.PI + 90));
					if (!isExploding) {
						visualizationProvider.DrawTexture(rx + cX, ry + cY, "WTRocketsPlayer");
					} else {
						// The explosion frame grows with RocketRadius in steps of 4 and is capped
						// at 6; for example, radius 22 gives WTExplode3 and radius 40 gives
						// WTExplode6.
						var explodeCount = (int) ((rocket.RocketRadius - 10f)/4);
						if (explodeCount > 6) explodeCount = 6;
						visualizationProvider.DrawTexture(rx + cX, ry + cY, "WTExplode" + explodeCount);
					}
					visualizationProvider.RotateReset();
					// Marks the player rocket's PolarRadiusMax along the same angle with a small
					// circle.
					rR = rocket.PolarRadiusMax;
					rx = Convert.ToInt32((rR) * Math.Cos(rA));
					ry = Convert.ToInt32((rR) * Math.Sin(rA));
					visualizationProvider.Circle(rx + cX, ry + cY, 1);
				} else {
					visualizationProvider.Rotate((int)((rA * 180) / Math.PI - 90));
					if (!isExploding) {
						// The enemy texture is chosen by Health: 800 and above, 200 to 799, or
						// below 200.
						if (rocket.Health >= 800) visualizationProvider.DrawTexture(rx + cX, ry + cY, "WTRocketsEnemy3");
						else if (rocket.Health >= 200) visualizationProvider.DrawTexture(rx + cX, ry + cY, "WTRocketsEnemy2");
						else visualizationProvider.DrawTexture(rx + cX, ry + cY, "WTRocketsEnemy");
					} else {
						visualizationProvider.DrawTexture(rx + cX, ry + cY, "WTExplode6");
					}
					visualizationProvider.RotateReset();
				}
			}
		}

		/// <summary>
		/// Draws a line along angle a1 from radius 100 to radius 300, and a second line from radius
		/// 200 at angle a1 + da to the same outer point.
		/// </summary>
		private void DrawDirection(TVisualizationProvider visualizationProvider, double a1, double da) {
			int x = Convert.ToInt32(100 * Math.Cos(a1));
			int y = Convert.ToInt32(100 * Math.Sin(a1));
			int x1 = Convert.ToInt32(300 * Math.Cos(a1));
			int y1 = Convert.ToInt32(300 * Math.Sin(a1));
			int x2 = Convert.ToInt32(200 * Math.Cos(a1 + da));
			int y2 = Convert.ToInt32(200 * Math.Sin(a1 + da));

			visualizationProvider.Line(x + cX, y + cY, x1 + cX, y1 + cY);
			visualizationProvider.Line(x2 + cX, y2 + cY, x1 + cX, y1 + cY);
		}
	}
}
