/*
 * Draws the in-game heads-up display from state pushed in through controller events: the
 * constructor subscribes handlers that copy each event's payload into a field, and DrawObject
 * reads those fields every frame to render upgrade icons, the level name, the map time, and the
 * energy and health arcs. Init has to run before drawing because it sets the centre point shared
 * by the text and the arcs. The countdowns Coll and BoomPause are decremented only inside
 * DrawObject, so their durations are measured in drawn frames. ClearLinks undoes the subscriptions
 * and unloads the sound that the constructor loads.
 */
using System;
using System.Drawing;
using Base;
using Base.View;
using Base.Controller;
using Base.Controller.Events;
using VisualizationDebug.WalkThrough;

namespace VisualizationDebug.WalkThrough
{
	/// <summary>
	/// Heads-up display: upgrade icons with tooltips, level name, map timer, energy and health arcs
	/// and a damage flash, fed entirely by controller events.
	/// </summary>
	class WTHudView : TViewObject
	{
		TController _controller;

		/// <summary>
		/// Last pointer position from the "Cursor" event, starting at (0,0); ShowUpgrade compares
		/// it with each icon's bounds to decide whether to show a tooltip.
		/// </summary>
		Point _cursor;

		int Direction = 0;
		int MaxMove = 4;
		int codeNum = 0;
		int Seconds = 0;
		int Coll = 0;
		int CollCount = 0;
		DateTime FPS = DateTime.Now;
		DateTime FPSOld = DateTime.Now;
		int FPSCounter = 0;
		TimeSpan FPSs = TimeSpan.Zero;
		string BlockMSG = "";
		WTTypeBlocks BType = WTTypeBlocks.Delete;
		string levelName = "";

		/// <summary>
		/// The maxima start at 100 and only ever grow, so an arc never exceeds full: health 120
		/// raises the maximum to 120, and a later 60 then fills 50 percent.
		/// </summary>
		int playerHealth = 100;
		int playerHealthMax = 100;
		int playerEnergy = 100;
		int playerEnergyMax = 100;

		int centerX = 0;
		int centerY = 0;

		/// <summary>
		/// BoomPause is the number of frames left for the damage flash; playerHealthOld is the
		/// previous health reading and starts at 0, so the first reading cannot count as a drop.
		/// </summary>
		int BoomPause = 0;
		int playerHealthOld = 0;

		/// <summary>
		/// Both start in the None state, so the two side icons draw with the "none" overlay until
		/// an upgrade update arrives for them.
		/// </summary>
		WTUpgradesHUDEventArgs airbagInfo = WTUpgradesHUDEventArgs.SendState(EnumUpgrades.AirBag, UpgradesState.None);
		WTUpgradesHUDEventArgs shieldInfo = WTUpgradesHUDEventArgs.SendState(EnumUpgrades.Shield, UpgradesState.None);

		TimeSpan mapTimer = TimeSpan.Zero;

		int playSoundPause = 0;

		public WTHudView(TController controller)
			: base(controller)
		{
			_controller = controller;
			_controller.AddEventHandler("WTShipCollision", CollisionSet);
			_controller.AddEventHandler("WTBeginLoop", FPSSet);
			// These handlers are lambdas, so they cannot be removed by delegate; ClearLinks drops
			// the whole events instead.
			_controller.AddEventHandler("WTBlockType", (o, args) => BlockType(o, args as MessageEventArgs));
			_controller.AddEventHandler("WTBlockTypeI", (o, args) => BlockTypeI(o, args as IntegerEventArgs));
			_controller.AddEventHandler("WTLevelName", (o, args) => LevelName(o, args as MessageEventArgs));
			_controller.AddEventHandler("WTEditDirX", (o, args) => WTEditDirX(o, args as IntegerEventArgs));
			_controller.AddEventHandler("WTEditMaxMove", (o, args) => WTEditMaxMove(o, args as IntegerEventArgs));
			_controller.AddEventHandler("WTEditCodeNum", (o, args) => WTEditCodeNum(o, args as IntegerEventArgs));
			_controller.AddEventHandler("WTEditSeconds", (o, args) => WTEditSeconds(o, args as IntegerEventArgs));
			_controller.AddEventHandler("WTPlayerHealth", PlayerHealthEH);
			_controller.AddEventHandler("WTPlayerEnergy", PlayerEnergyEH);
			_controller.AddEventHandler("WTMapTime", mapTimeEH);
			_controller.AddEventHandler("WTUpgradeUpdateHUD", UpgradeUpdateHUDEH);
			_controller.AddEventHandler("Cursor", cursorEH);

			// The sound registered here under "WTWallBoom" is played by PlayerHealth and unloaded
			// in ClearLinks under the same key.
			_controller.StartEvent("SoundLoad", this,
				SoundLinkEventArgs.Link("WTWallBoom", "Resources/wall.wav"));
		}

		public override void ClearLinks()
		{
			_controller.StartEvent("SoundUnload", this,
				MessageEventArgs.Msg("WTWallBoom"));

			_controller.RemoveEventHandler("WTUpgradeUpdateHUD", UpgradeUpdateHUDEH);
			_controller.RemoveEventHandler("WTMapTime", mapTimeEH);
			_controller.RemoveEventHandler("WTPlayerHealth", PlayerHealthEH);
			_controller.RemoveEventHandler("WTPlayerEnergy", PlayerEnergyEH);
			_controller.RemoveEventHandler("WTShipCollision", CollisionSet);
			_controller.RemoveEventHandler("WTBeginLoop", FPSSet);
			_controller.RemoveEventHandler("Cursor", cursorEH);
			// RemoveEvent clears these events for every subscriber, not just this view.
			_controller.RemoveEvent("WTBlockType");
			_controller.RemoveEvent("WTBlockTypeI");
			_controller.RemoveEvent("WTLevelName");
			_controller.RemoveEvent("WTEditDirX");
			_controller.RemoveEvent("WTEditMaxMove");
			_controller.RemoveEvent("WTEditCodeNum");
			_controller.RemoveEvent("WTEditSeconds");
			base.ClearLinks();
		}

		/// <summary>
		/// Each ...EH wrapper adapts the controller's EventArgs signature to a typed method;
		/// because it is a named method, ClearLinks can remove it by delegate.
		/// </summary>
		void cursorEH(object o, EventArgs args)
		{
			cursor(o, args as PointEventArgs);
		}
		void cursor(object sender, PointEventArgs p)
		{
			_cursor = p.Pt;
		}

		void UpgradeUpdateHUDEH(object sender, EventArgs e)
		{
			UpgradeUpdateHUD(sender, e as WTUpgradesHUDEventArgs);
		}
		void UpgradeUpdateHUD(object sender, WTUpgradesHUDEventArgs uhea)
		{
			// Upgrade types other than AirBag and Shield are ignored here; they appear only in the
			// bottom row that DrawObject builds.
			switch (uhea.UpgradeType)
			{
				case EnumUpgrades.AirBag:
					airbagInfo = WTUpgradesHUDEventArgs.Copy(uhea);
					// Only the airbag info is scaled to the 32-pixel bar width.
					airbagInfo.ToLength(32);
					break;
				case EnumUpgrades.Shield:
					shieldInfo = WTUpgradesHUDEventArgs.Copy(uhea);
					break;
			}
		}

		void mapTimeEH(object o, EventArgs args)
		{
			mapTime(o, args as TimeSpanEventArgs);
		}

		void mapTime(object sender, TimeSpanEventArgs e)
		{
			mapTimer = e.Time;
		}

		void PlayerHealthEH(object o, EventArgs args)
		{
			PlayerHealth(o, args as IntegerEventArgs);
		}
		void PlayerEnergyEH(object o, EventArgs args)
		{
			PlayerEnergy(o, args as IntegerEventArgs);
		}
		void PlayerHealth(object sender, IntegerEventArgs integerEventArgs)
		{
			bool pick = false;
			playerHealth = integerEventArgs.i;
			if (playerHealth > playerHealthMax)
			{
				playerHealthMax = playerHealth;
			}
			// A health drop always shows the flash for 10 frames, but the toggle plays the sound
			// only on every other drop.
			if (playerHealth < playerHealthOld)
			{
				BoomPause = 10;
				// Trace: the first drop takes the counter from 0 to 1 and plays the sound, the
				// second takes it to 2, which resets it to 0 with no sound, and the third plays
				// again.
				playSoundPause++;
				if (playSoundPause == 1)
				{
					pick = true;
				}
				if (playSoundPause > 1)
				{
					playSoundPause = 0;
				}
			}
			// At zero health the flash and sound are suppressed.
			if (playerHealth < 1)
			{
				BoomPause = 0;
				pick = false;
			}
			playerHealthOld = playerHealth;
			if (pick)
			{
				_controller.StartEvent("SoundStart", this,
					MessageEventArgs.Msg("WTWallBoom"));
			}
		}
		void PlayerEnergy(object sender, IntegerEventArgs integerEventArgs)
		{
			playerEnergy = integerEventArgs.i;
			if (playerEnergy > playerEnergyMax)
			{
				playerEnergyMax = playerEnergy;
			}
		}

		void WTEditSeconds(object sender, IntegerEventArgs integerEventArgs)
		{
			Seconds = integerEventArgs.i;
		}

		void WTEditCodeNum(object sender, IntegerEventArgs integerEventArgs)
		{
			codeNum = integerEventArgs.i;
		}

		void WTEditMaxMove(object sender, IntegerEventArgs integerEventArgs)
		{
			MaxMove = integerEventArgs.i;
		}

		void WTEditDirX(object sender, IntegerEventArgs integerEventArgs)
		{
			Direction = integerEventArgs.i;
		}

		void BlockTypeI(object sender, IntegerEventArgs iea)
		{
			BType = (WTTypeBlocks)iea.i;
		}

		void LevelName(object sender, MessageEventArgs messageEventArgs)
		{
			levelName = messageEventArgs.Message;
		}

		void BlockType(object sender, MessageEventArgs e)
		{
			BlockMSG = e.Message;
		}

		void FPSSet(object sender, EventArgs e)
		{
			FPSOld = FPS;
			FPS = DateTime.Now;
			FPSCounter++;
			// FPSs holds the gap between only the last two loop starts, sampled once every 21
			// calls.
			if (FPSCounter > 20)
			{
				FPSCounter = 0;
				FPSs = FPS - FPSOld;
			}
		}

		void CollisionSet(object sender, EventArgs e)
		{
			CollCount++;
			// Coll counts down per frame and fades the text alpha: 255 - 30*5 = 105 just after a
			// hit, back to full over 30 frames.
			Coll = 30;
		}

		int _screenWidth = 0;
		public override void Init(TVisualizationProvider visualizationProvider)
		{
			_screenWidth = visualizationProvider.CanvasWidth;
			// The centre sits 16 pixels right of the canvas middle; the level name, the time text,
			// both arcs and the flash texture are all placed relative to it.
			centerX = visualizationProvider.CanvasWidth / 2 + 16;
			centerY = visualizationProvider.CanvasHeight / 2;
		}

		protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
		{
			ShowUpgrade(visualizationProvider, 960, 180, airbagInfo);
			ShowUpgrade(visualizationProvider, 960, 220, shieldInfo);

			foreach (var pair in WTModule.Upgrades)
			{
				int x = (int)pair.Value.UpgradeType;
				var state = UpgradesState.None;
				// This loop yields only Present or None, so bottom-row icons never show the in-use
				// or stopped overlays.
				if (pair.Value.IsSetted) state = UpgradesState.Present;
				var uh = WTUpgradesHUDEventArgs.SendState(pair.Value.UpgradeType, state);
				// Bottom-row icons are placed 32 pixels apart by the upgrade's enum value.
				ShowUpgrade(visualizationProvider, 300 + x * 32, 730, uh);
			}

			// The decrement happens before use, so the first frame after a hit draws with Coll 29,
			// giving alpha 255 - 145 = 110; this colour also applies to the level name printed
			// below.
			Coll--;
			if (Coll < 0)
			{
				Coll = 0;
				visualizationProvider.SetColor(255, 255, 255, 255);
			}
			else
			{
				visualizationProvider.SetColor(255, 255, 255, 255 - Coll * 5);
			}

			string minutesText;
			string secondsText;
			string hundredthsText;
			minutesText = GetTimePart(mapTimer.Minutes);
			secondsText = GetTimePart(mapTimer.Seconds);
			// Dividing milliseconds by 10 gives hundredths from 0 to 99; for example, 457 ms gives
			// 45, printed as "45".
			hundredthsText = GetTimePart(mapTimer.Milliseconds / 10);
			// Centring assumes 16-pixel-wide characters.
			visualizationProvider.Print(centerX - levelName.Length * 16 / 2, 25, levelName);
			visualizationProvider.SetColor(Color.OliveDrab);
			string time = "Время " + minutesText + ":" + secondsText + " " + hundredthsText;
			visualizationProvider.Print(centerX - time.Length * 16 / 2, 40, time);

			// Energy arc starts at 140 degrees and grows clockwise, health at 40 degrees and grows
			// the other way, so the two mirror each other.
			DrawSector(visualizationProvider, centerX, centerY, 420, playerEnergy, playerEnergyMax, 140, 1, Color.MediumBlue);
			DrawSector(visualizationProvider, centerX, centerY, 420, playerHealth, playerHealthMax, 40, -1, Color.OrangeRed);

			// BoomPause is set to 10 by PlayerHealth and consumed here one per frame, so the flash
			// texture shows for 10 frames after a drop.
			if (BoomPause > 0)
			{
				BoomPause--;
				visualizationProvider.DrawTexture(centerX, centerY, "WTBoom", 1f);
			}
		}

		/// <summary>
		/// Zero-pads to two digits; e.g. 5 becomes "05".
		/// </summary>
		private string GetTimePart(int value)
		{
			string text = value.ToString();
			if (text.Length < 2)
			{
				text = "0" + text;
			}
			return text;
		}

		void ShowUpgrade(TVisualizationProvider visualizationProvider, int x, int y, WTUpgradesHUDEventArgs uhea)
		{
			int inUse = 0;
			// Layering: the base icon is always drawn, then the disabled overlay when in use, or
			// the "none" overlay when absent; Present and Stopped show only the base icon.
			if (uhea.State == UpgradesState.InUse) { inUse = 1; }
			// Texture names are 1-based: upgrade value 0 uses "WTUPG1".
			visualizationProvider.DrawTexture(x + 16, y + 16, "WTUPG" + ((int)uhea.UpgradeType + 1), 1f);
			if (inUse == 1) visualizationProvider.DrawTexture(x + 16, y + 16, "WTUPGdisabled", 1f);
			else if (uhea.State == UpgradesState.None) visualizationProvider.DrawTexture(x + 16, y + 16, "WTUPGnone", 1f);
			// Time1 and Time2 are drawn as pixel widths over a 32-pixel background bar, so values
			// from 0 to 32 fit; the airbag info is scaled with ToLength(32) on arrival.
			if (uhea.Time1 > 0)
			{
				visualizationProvider.SetColor(Color.DarkGreen);
				visualizationProvider.Box(x, y + 33, 32, 5);
				visualizationProvider.SetColor(Color.Green);
				visualizationProvider.Box(x, y + 33, uhea.Time1, 5);
			}
			if (uhea.Time2 > 0)
			{
				visualizationProvider.SetColor(Color.DarkRed);
				visualizationProvider.Box(x, y + 39, 32, 5);
				visualizationProvider.SetColor(Color.Red);
				visualizationProvider.Box(x, y + 39, uhea.Time2, 5);
			}
			if (uhea.State == UpgradesState.Stopped)
			{
				visualizationProvider.SetColor(Color.Red);
				visualizationProvider.Print(x + 10, y + 6, "X");
			}
			// Tooltip shows while the cursor is strictly inside the 32x32 icon.
			if (x < _cursor.X && _cursor.X < x + 32)
			{
				if (y < _cursor.Y && _cursor.Y < y + 32)
				{
					// The name is printed under the icon, centred on x and shifted 10 pixels
					// further left.
					var name = WTModule.Upgrades[uhea.UpgradeType].Name;
					var dl = visualizationProvider.TextLength(name);
					var y2 = y + 40;
					// Keeps the tooltip above the bottom edge of the canvas.
					if (y2 > visualizationProvider.CanvasHeight) y2 = visualizationProvider.CanvasHeight - 65;
					visualizationProvider.SetColor(Color.White);
					visualizationProvider.Print(x - dl / 2 - 10, y2, name);
				}
			}
		}


		/// <summary>
		/// Draws 100 segments, each half a degree wide, so the full arc spans 50 degrees; segments
		/// below the percentage are coloured, the rest grey.
		/// </summary>
		void DrawSector(TVisualizationProvider visualizationProvider, int cx, int cy, int radius, int value, int maxValue, int startAngle, int direction, Color endColor)
		{
			// Integer division; a maxValue of zero throws.
			var percent = value * 100 / maxValue;
			visualizationProvider.SetColor(endColor);
			for (int i = 0; i < 100; i++)
			{
				// Consecutive segments start pi/200 radians (0.9 degrees) apart and each covers
				// half that step, leaving an equal gap; 100 steps sweep 90 degrees from
				// startAngle, in the sign of direction.
				double a1 = direction * Math.PI / 200 * i + startAngle * Math.PI / 180;
				double a2 = (i + 0.5) * Math.PI / 200 * direction + startAngle * Math.PI / 180;
				double x1 = radius * Math.Cos(a1);
				double y1 = radius * Math.Sin(a1);
				// Each segment is a quadrilateral from radius out to radius + 25, with corners a
				// and c on the inner edge and b and d on the outer edge, outlined by the four
				// lines below.
				double x2 = (radius + 25) * Math.Cos(a1);
				double y2 = (radius + 25) * Math.Sin(a1);
				double x3 = radius * Math.Cos(a2);
				double y3 = radius * Math.Sin(a2);
				double x4 = (radius + 25) * Math.Cos(a2);
				double y4 = (radius + 25) * Math.Sin(a2);
				if (i < percent) visualizationProvider.SetColor(endColor);
				else visualizationProvider.SetColor(Color.DarkGray);
				// The casts truncate toward zero, so corners can shift by up to a pixel from their
				// exact positions.
				int axf = (int)(x1 + cx);
				int ayf = (int)(y1 + cy);
				int bxf = (int)(x2 + cx);
				int byf = (int)(y2 + cy);
				int cxf = (int)(x3 + cx);
				int cyf = (int)(y3 + cy);
				int dxf = (int)(x4 + cx);
				int dyf = (int)(y4 + cy);
				visualizationProvider.Line(axf, ayf, bxf, byf);
				visualizationProvider.Line(bxf, byf, dxf, dyf);
				visualizationProvider.Line(cxf, cyf, dxf, dyf);
				visualizationProvider.Line(cxf, cyf, axf, ayf);
			}
		}
	}
}
