/*
 * Draws particle bursts at points asked for by events. The two start handlers add a start point
 * with a lifetime, or refresh a nearby point that is already listed. A new point plays a sound
 * loaded in the constructor. On each draw, lifetimes drop, expired points and finished particles
 * are removed, and every live point spawns ten particles. Then each particle is drawn as a short
 * line. ClearLinks undoes the constructor's sound load and handler registrations.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Base.View;
using Base;
using Base.Controller;
using Base.Controller.Events;

namespace VisualizationDebug.WalkThrough
{
	class WTParticlesView : TViewObject
	{
		TController _controller;
		public WTParticlesView(TController controller)
			: base(controller)
		{
			_controller = controller;
			_controller.AddEventHandler("WTParticleStart", ParticleStartEH);
			_controller.AddEventHandler("WTParticleStartAngle", ParticleStartAngleEH);

			_controller.StartEvent("SoundLoad", this,
				SoundLinkEventArgs.Link("WTRocketEnd", "Resources/rocketEnd.wav"));
		}

		/// <summary>
		/// Must mirror the constructor, because the controller keeps these handlers until they are
		/// removed.
		/// </summary>
		public override void ClearLinks()
		{
			_controller.StartEvent("SoundUnload", this,
				MessageEventArgs.Msg("WTRocketEnd"));

			_controller.RemoveEventHandler("WTParticleStart", ParticleStartEH);
			_controller.RemoveEventHandler("WTParticleStartAngle", ParticleStartAngleEH);
			_controller = null;
		}

		void ParticleStartAngleEH(object sender, EventArgs e)
		{
			PolarPointEventArgs ppea = e as PolarPointEventArgs;
			if (ppea == null) return;
			// The angle goes straight to Math.Cos and Math.Sin, so it is in radians. The point is
			// measured from the centre that Init set.
			int x = Convert.ToInt32(ppea.Radius * Math.Cos(ppea.Angle)) + centerX;
			int y = Convert.ToInt32(ppea.Radius * Math.Sin(ppea.Angle)) + centerY;
			ParticleStartEH(this, WTParticleViewEventArgs.start(x, y, 60));
		}

		/// <summary>
		/// A start that lands on a listed point, or within 5 pixels of it, only refreshes that
		/// point's lifetime and plays no sound. For example, a point at (103,104) next to one at
		/// (100,100) is exactly 5 away, so it is added as new.
		/// </summary>
		void ParticleStartEH(object sender, EventArgs e)
		{
			WTParticleViewEventArgs pvea = e as WTParticleViewEventArgs;
			if (pvea == null) return;
			bool found = false;
			foreach (WTParticleViewEventArgs start in particleStarts)
			{
				if (start.startX == pvea.startX
					&& start.startY == pvea.startY)
				{
					start.TTL = pvea.TTL;
					found = true;
					break;
				}
				int dx = start.startX - pvea.startX;
				int dy = start.startY - pvea.startY;
				double dl = Math.Sqrt(dx * dx + dy * dy);
				if (dl < 5)
				{
					start.TTL = pvea.TTL;
					found = true;
					break;
				}
			}
			if (found) return;
			particleStarts.Add(pvea);
			_controller.StartEvent("SoundStart", this,
				MessageEventArgs.Msg("WTRocketEnd"));
		}

		List<WTParticleViewData> particleDatas = new List<WTParticleViewData>();
		List<WTParticleViewEventArgs> particleStarts = new List<WTParticleViewEventArgs>();
		Random rnd = new Random();

		int centerX = 0;
		int centerY = 0;
		public override void Init(TVisualizationProvider visualizationProvider)
		{
			// The centre is shifted 8 pixels right of the true canvas middle.
			centerX = visualizationProvider.CanvasWidth / 2 + 8;
			centerY = visualizationProvider.CanvasHeight / 2;
		}

		protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
		{
			List<WTParticleViewEventArgs> removeList = new List<WTParticleViewEventArgs>();
			foreach (var pea in particleStarts)
			{
				// With a lifetime of 60, a point is removed on its sixth draw before spawning.
				// That gives five draws of ten particles each, 50 in all, unless the lifetime is
				// refreshed.
				pea.TTL -= 10;
				if (pea.TTL < 1) removeList.Add(pea);
			}
			// Removal is done after the loop because changing a list inside foreach over it
			// throws.
			foreach (var pea in removeList) particleStarts.Remove(pea);  // удаление просроченных записей о зажигании

			List<WTParticleViewData> removeList2 = new List<WTParticleViewData>();
			foreach (var pvd in particleDatas) // сбор отгоревших частиц
			{
				if (pvd.DeleteMe) removeList2.Add(pvd);
			}
			foreach (var pvd in removeList2) particleDatas.Remove(pvd);  // удаление отгоревших частиц

			foreach (var pea in particleStarts) // создание новых частиц
			{
				for (int i = 0; i < 10; i++)
				{
					int radius = rnd.Next(70);
					int angle = rnd.Next(360);
					var pvd = new WTParticleViewData(pea.startX, pea.startY, radius, angle, 40, Color.White);
					particleDatas.Add(pvd);
				}
			}

			foreach (var pvd in particleDatas)
			{
				Point pt = pvd.GetCoordinates();
				visualizationProvider.SetColor(pvd.GetColor());
				// Each particle is drawn as a one-pixel diagonal segment.
				visualizationProvider.Line(pt.X, pt.Y, pt.X + 1, pt.Y + 1);
			}
			// Resets the colour so the next drawer starts from white.
			visualizationProvider.SetColor(Color.White);
		}
	}
}
