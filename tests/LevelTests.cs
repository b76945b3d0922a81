using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Base;
using Base.Controller.Events;
using Base.View;
using VisualizationDebug.WalkThrough;
using VisualizationDebug.WalkThrough.Blocks;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A level of map001.wtmap played through the harness. Positions are the map's own
    /// "WTPlayerShipPos" reports in map pixels (tile * 16); the ship starts at (32, 32).
    /// </summary>
    public class LevelTests
    {
        [Serializable]
        class Intruder : WTMapObject { }

        /// <summary>
        /// Writes the block types under their old names, without ".Blocks".
        /// </summary>
        class OldNames : SerializationBinder
        {
            public override void BindToName(Type type, out string assemblyName, out string typeName)
            {
                assemblyName = null;
                typeName = type.FullName.Replace(".Blocks.", ".");
            }

            public override Type BindToType(string assemblyName, string typeName) { return null; }
        }

        /// <summary>
        /// Draws nothing; it only notes the colour the HUD, drawn just before it, left set.
        /// </summary>
        class ColourAfterHud : TViewObject
        {
            readonly RecordingProvider provider;
            public Color Seen;
            public ColourAfterHud(GameHarness g) : base(g.Controller) { provider = g.Provider; Show(); }
            protected override void DrawObject(TVisualizationProvider v, TView view) { Seen = provider.Color; }
        }

        readonly GameHarness g = new GameHarness();
        readonly List<Point> pos = new List<Point>();
        readonly List<int> health = new List<int>();
        readonly List<int> energy = new List<int>();
        readonly List<string> events = new List<string>();
        TimeSpan time;
        WTMapArray map;
        List<WTRocketModel> rockets;

        public LevelTests()
        {
            g.Controller.AddEventHandler("WTPlayerShipPos", (o, e) => pos.Add(((PointEventArgs)e).Pt));
            g.Controller.AddEventHandler("WTPlayerHealth", (o, e) => health.Add(((IntegerEventArgs)e).i));
            g.Controller.AddEventHandler("WTPlayerEnergy", (o, e) => energy.Add(((IntegerEventArgs)e).i));
            g.Controller.AddEventHandler("WTMapTime", (o, e) => time = ((TimeSpanEventArgs)e).Time);
            g.Controller.AddEventHandler("WTSynchronizeMap", (o, e) => map = ((WTMapArrayEventArgs)e)._map);
            g.Controller.AddEventHandler("WTSynchronizeRockets", (o, e) => rockets = ((WTRocketsEventArgs)e)._rockets);
        }

        Point Ship { get { return pos.Last(); } }

        void StartLevel()
        {
            g.ToMenu();
            g.Click(525, 215);
        }

        void Watch(params string[] names)
        {
            foreach (string name in names) g.Controller.AddEventHandler(name, (o, e) => events.Add(name));
        }

        /// <summary>
        /// Moves the ship to the map point with the teleport's relative move, then nudges it a pixel
        /// there and back, so the map takes the new place as both its position and its last one.
        /// </summary>
        void HopTo(int x, int y)
        {
            g.Controller.StartEvent("WTPlayerShipMoveTo", this, PointEventArgs.Set(x - Ship.X, y - Ship.Y));
            foreach (int nudge in new[] { 1, -1 })
            {
                g.Controller.StartEvent("WTPlayerShipPush", this, PointEventArgs.Set(nudge, 0));
                g.Tick();
            }
        }

        /// <summary>
        /// One key press and the glide after it (about 70 pixels).
        /// </summary>
        void Fly(Keys key)
        {
            g.Press(key);
            g.Tick(18);
        }

        void TickUntil(Func<bool> done)
        {
            for (int i = 0; !done(); i++)
            {
                Assert.True(i < 2000, "waited too long");
                g.Tick();
            }
        }

        void Until(double seconds)
        {
            TickUntil(() => time >= TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void MapFileLoadsThroughTheBinderWhichRenamesOldBlockTypesAndRefusesOthers()
        {
            string file = new WTMapArray(g.Controller, 0).getFileName(19);
            try
            {
                // Level 2 has no map003.wtmap and falls back to map001; level 19 is map001 written
                // again with the old names of the block types, outside the Blocks namespace.
                using (Stream s = File.Create(file))
                    new BinaryFormatter { Binder = new OldNames() }.Serialize(s, new WTMapArray(g.Controller, 0).mo);
                foreach (int level in new[] { 0, 2, 19 })
                {
                    WTMapArray m = new WTMapArray(g.Controller, level);
                    Assert.Equal(625, m.mo.Count);
                    Assert.Equal(128, m.mo.Count(b => b.typeBlock == WTTypeBlocks.Wall));
                    Assert.Equal("WTBlockFinishPoint@22,22 WTBlockFlash@19,12 WTBlockFlash@20,12 WTBlockFlash@21,12 WTBlockMove@14,7 "
                        + "WTBlockPush@16,4 WTBlockSpares@11,9 WTBlockSpares@5,3 WTBlockStartPoint@2,2 WTBlockSwitchable@8,4 "
                        + "WTBlockSwitchable@8,5 WTBlockSwitchable@8,6 WTBlockSwitcher@4,10 WTBlockTeleport@12,3 WTBlockTeleport@4,15 "
                        + "WTBlockTurret@13,18 WTBlockWTBlock@18,16",
                        string.Join(" ", m.mo.Where(b => b.typeBlock != WTTypeBlocks.Wall && b.typeBlock != WTTypeBlocks.Decorative)
                            .Select(b => b.GetType().Name + "@" + b.mapCoordX / 16 + "," + b.mapCoordY / 16).OrderBy(n => n, StringComparer.Ordinal)));
                }

                using (Stream s = File.Create(file)) new BinaryFormatter().Serialize(s, new List<WTMapObject> { new Intruder() });
                var refused = Assert.Throws<SerializationException>(() => new WTMapArray(g.Controller, 19));
                Assert.Equal("Unexpected type in map file: Tests.LevelTests+Intruder", refused.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ShipFliesWithWasdAndArrowsAndAWallStopsItWithAFlashAndHealthLoss()
        {
            StartLevel();
            Watch("WTShipCollision");
            // Down to the free row below wall A, then along it and back up.
            var presses = new[] { (Keys.S, 0, 1), (Keys.Down, 0, 1), (Keys.S, 0, 1), (Keys.Down, 0, 1), (Keys.D, 1, 0),
                (Keys.Right, 1, 0), (Keys.A, -1, 0), (Keys.Left, -1, 0), (Keys.W, 0, -1), (Keys.Up, 0, -1) };
            foreach (var (key, dx, dy) in presses)
            {
                Point before = Ship;
                Fly(key);
                Assert.InRange((Ship.X - before.X) * dx + (Ship.Y - before.Y) * dy, 66, 74);
                Assert.Equal(0, (Ship.X - before.X) * dy + (Ship.Y - before.Y) * dx);
            }
            Assert.Empty(events);
            Assert.Equal(new[] { 100 }, health);

            // Right into wall A (tiles at x 128): the hit takes the ship back to where it was.
            g.Controller.KeyDown(Keys.D);
            TickUntil(() => events.Count > 0);
            g.Controller.KeyUp(Keys.D);
            Assert.Equal(pos[pos.Count - 2], Ship);
            Assert.Equal(Color.FromArgb(255, 43, 3, 3), g.Provider.Background);
            Assert.Equal(new[] { 100, 84 }, health);
            Point stopped = Ship;
            g.Tick(20);
            Assert.Equal(stopped, Ship);
            Assert.True(stopped.X + 28 < 128);
            Assert.Single(events);
        }

        [Fact]
        public void MovingBlockTravelsAndFlashBlocksBlockForTwoSecondsInFour()
        {
            StartLevel();
            Watch("WTShipCollision");
            HopTo(310, 150);
            var blockY = new List<int>();
            Action<double> until = seconds =>
            {
                while (time < TimeSpan.FromSeconds(seconds))
                {
                    g.Tick();
                    string tile = g.Provider.Drawn.Single(d => d.StartsWith("part 2 "));
                    blockY.Add(int.Parse(tile.Split(',')[1]) - 384 + Ship.Y);
                }
            };

            // Down onto the flash blocks of wall B (y 192): they block in their first 2 s,
            Fly(Keys.S);
            Assert.Single(events);
            Assert.True(Ship.Y < 192);
            // let the ship through in the next 2 s,
            until(2.1);
            Fly(Keys.S);
            Assert.Single(events);
            Assert.True(Ship.Y > 230);
            // and block again after 4 s, now from below.
            until(4.1);
            Fly(Keys.W);
            Assert.Equal(2, events.Count);
            Assert.True(Ship.Y > 200);

            // The moving block (14,7) goes 64 pixels down from y 112 and comes back.
            until(4.8);
            Assert.Equal(176, blockY.Max());
            Assert.True(blockY.Min() >= 112);
            Assert.True(blockY.Last() < 150);
        }

        [Fact]
        public void SwitcherOpensItsWallsTeleportCarriesTheShipAndPushBlockPushesItAway()
        {
            StartLevel();
            Watch("WTShipCollision", "WTBlockSwitchChanged");
            // A switcher ignores touches for its first second.
            Until(1.1);
            HopTo(66, 80);
            Fly(Keys.D);
            Assert.Equal(new[] { "WTShipCollision" }, events);
            Assert.True(Ship.X < 100);
            HopTo(64, 160);
            HopTo(66, 80);
            Fly(Keys.D);
            Assert.Equal(new[] { "WTShipCollision", "WTBlockSwitchChanged" }, events);
            Assert.True(Ship.X > 130);

            // Down across the teleport start (4,15) to its destination (12,3).
            HopTo(64, 200);
            pos.Clear();
            Fly(Keys.S);
            Assert.Contains(pos.Zip(pos.Skip(1), (a, b) => new Point(b.X - a.X, b.Y - a.Y)), d => d.X == 128 && d.Y < -180);
            Assert.Equal(192, Ship.X);
            Assert.True(Ship.Y < 120);

            // Up towards the push block (16,4): it throws the ship back down.
            HopTo(256, 140);
            pos.Clear();
            Fly(Keys.W);
            Assert.True(pos.Min(p => p.Y) > 100);
            Assert.True(Ship.Y > 150);
            Assert.Equal(2, events.Count);
        }

        [Fact]
        public void EnemyRocketsAndTurretBulletsCostEnergyAndMissedBulletsLeaveTheMap()
        {
            StartLevel();
            Watch("WTEnemyRocketBoom", "WTShipCollisionBullet");
            var deleted = new List<object>();
            g.Controller.AddEventHandler("WTBlockDel", (o, e) => deleted.Add(((WTMapObjectEventArgs)e)._obj));

            // The first enemy rocket reaches the ship after about 13 s.
            TickUntil(() => energy.Count > 1);
            Assert.Equal(new[] { 100, 88 }, energy);
            Assert.Equal(new[] { "WTEnemyRocketBoom" }, events);

            // Just above the turret (13,18) before its volley at 14 s: the bullet going up hits,
            Until(13.9);
            HopTo(200, 240);
            TickUntil(() => energy.Count > 2);
            Assert.Equal(new[] { 100, 88, 58 }, energy);
            Assert.Equal("WTShipCollisionBullet", events.Last());
            // and the other three run out of time 20 map ticks after the volley.
            deleted.Clear();
            g.Tick(20);
            Assert.Equal(3, deleted.OfType<WTBlockShoot>().Count());
            Assert.Empty(map.mo.OfType<WTBlockShoot>());
        }

        [Fact]
        public void LeftClickLaunchesAnInterceptorThatExplodesTheEnemyRocketWithSparks()
        {
            StartLevel();
            var sparks = new List<PolarPointEventArgs>();
            g.Controller.AddEventHandler("WTParticleStartAngle", (o, e) => sparks.Add((PolarPointEventArgs)e));
            TickUntil(() => rockets.Count > 0 && rockets[0].RocketState == WTRocketStates.Fly);
            WTRocketModel enemy = rockets[0];
            Assert.True(g.Shows("texture WTRocketsEnemy"));

            // The arena's centre is (520, 384); click on the enemy rocket.
            g.Click(520 + (int)Math.Round(enemy.PolarRadius * Math.Cos(enemy.PolarAngleRad)),
                384 + (int)Math.Round(enemy.PolarRadius * Math.Sin(enemy.PolarAngleRad)));
            Assert.Equal(new[] { 100, 96 }, energy);
            Assert.True(g.Shows("texture WTRocketsPlayer"));

            TickUntil(() => sparks.Count > 0);
            g.Tick();
            Assert.DoesNotContain(enemy, rockets);
            Assert.False(g.Shows("texture WTRocketsEnemy"));
            Assert.Equal(2, sparks.Count);
            int x = 520 + (int)Math.Round(sparks[0].Radius * Math.Cos(sparks[0].Angle));
            int y = 384 + (int)Math.Round(sparks[0].Radius * Math.Sin(sparks[0].Angle));
            int near = g.Provider.Drawn.Select(d => d.Split(' ', ',')).Count(d => d[0] == "line"
                && int.Parse(d[3]) == int.Parse(d[1]) + 1 && int.Parse(d[4]) == int.Parse(d[2]) + 1
                && Math.Abs(int.Parse(d[1]) - x) < 100 && Math.Abs(int.Parse(d[2]) - y) < 100);
            Assert.True(near >= 20, near + " sparks");
            Assert.Equal(new[] { 100, 96 }, energy);
        }

        [Fact]
        public void NoInterceptorIsLaunchedDuringTheReloadOrWithoutEnoughEnergy()
        {
            StartLevel();
            g.Click(600, 384);
            g.Click(600, 384);
            Assert.Equal(new[] { 100, 96 }, energy);
            Assert.Single(rockets, r => r.isPlayerRocket);

            // An enemy rocket's blast as the rockets model sends it: 94 on the first level.
            g.Controller.StartEvent("WTPlayerEnergyChange", this, WTPlayerEnergyEventArgs.Damage(-470));
            Assert.Equal(2, energy.Last());
            g.Tick(15);
            g.Click(600, 384);
            Assert.Equal(new[] { 100, 96, 2 }, energy);
            Assert.Single(rockets, r => r.isPlayerRocket);
        }

        [Fact]
        public void CargoAndLogisticsMakeAVolleyOfFourInterceptors()
        {
            g.ToMenu();
            g.Controller.StartEvent("WTUpgradeSet", this, WTUpgradesEventArgs.Get(EnumUpgrades.Cargo));
            g.Controller.StartEvent("WTUpgradeSet", this, WTUpgradesEventArgs.Get(EnumUpgrades.Logistics));
            g.Click(525, 215);
            g.Click(600, 384);
            g.Tick(15);
            Assert.Equal(new[] { 100, 94 }, energy);
            Assert.Equal(4, rockets.Count(r => r.isPlayerRocket));
        }

        [Fact]
        public void RegenerationRestoresAHealthPointEachHalfSecondEvenWhenItsUpgradeComesAgain()
        {
            g.ToMenu();
            g.Controller.StartEvent("WTUpgradeSet", this, WTUpgradesEventArgs.Get(EnumUpgrades.Regeneration));
            g.Click(525, 215);
            g.Controller.StartEvent("WTUpgradeSend", this, EventArgs.Empty);
            Fly(Keys.D);
            health.Clear();
            g.Tick(100);
            Assert.Equal(new[] { 86, 87, 88, 89 }, health);
        }

        [Fact]
        public void HudShowsLevelNameRunningTimeArcsAndUpgradeIcons()
        {
            g.ToMenu();
            // As the shop does when an upgrade is bought.
            g.Controller.StartEvent("WTUpgradeSet", this, WTUpgradesEventArgs.Get(EnumUpgrades.Kadmium));
            g.Click(525, 215);
            var probe = new ColourAfterHud(g);
            g.Controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(TViewLayersNames.Background, probe));

            Until(1);
            Assert.True(g.Shows("print 432,25 Первый полёт"));
            Assert.True(g.Shows("Время 00:01 00"));
            g.Press(Keys.Escape);
            g.Tick(50);
            Assert.True(g.Shows("Время 00:01 00"));
            g.Click(525, 325);
            Assert.True(g.Shows("Время 00:01 04"));
            g.Press(Keys.Escape);
            g.Click(525, 395);
            Assert.True(g.Shows("Время 00:00 02"));

            // Energy arc left of the centre (528, 384), health arc right of it, 100 segments each.
            var arcs = g.Provider.Drawn.Where(d => d.StartsWith("line ")).Select(d => d.Split(' ', ','))
                .Select(d => new Point(int.Parse(d[1]) - 528, int.Parse(d[2]) - 384))
                .Where(p => Math.Abs(Math.Sqrt(p.X * p.X + p.Y * p.Y) - 432) < 16).ToList();
            Assert.Equal(400, arcs.Count(p => p.X < 0));
            Assert.Equal(400, arcs.Count(p => p.X > 0));
            // Full health colours the last segment of its arc; a wall hit greys it.
            Assert.Equal(Color.OrangeRed.ToArgb(), probe.Seen.ToArgb());
            Fly(Keys.D);
            Assert.Equal(84, health.Last());
            Assert.Equal(Color.DarkGray.ToArgb(), probe.Seen.ToArgb());

            // An icon for each upgrade, all but the bought one marked as missing, and the air
            // cushion and shield slots.
            for (int i = 1; i <= 17; i++) Assert.Contains("texture WTUPG" + i, g.Provider.Drawn);
            Assert.Equal(19, g.Provider.Drawn.Count(d => d.StartsWith("texture WTUPG") && d != "texture WTUPGnone"));
            Assert.Equal(18, g.Provider.Drawn.Count(d => d == "texture WTUPGnone"));
        }

        [Fact]
        public void EscapePausesAndThePauseButtonsContinueRestartOrLeave()
        {
            StartLevel();
            Fly(Keys.S);
            Assert.Equal(new Point(32, 102), Ship);
            g.Press(Keys.Escape);
            Assert.True(g.Shows("texture WTBGPause"));
            Assert.True(g.Shows("ПАУЗА"));
            Fly(Keys.S);

            // Continue: the key pressed during the pause did nothing, keys work again.
            g.Click(525, 325);
            Assert.False(g.Shows("WTBGPause"));
            Fly(Keys.S);
            Assert.InRange(Ship.Y, 170, 175);

            // Restart: back at the start, running.
            g.Press(Keys.Escape);
            g.Click(525, 395);
            Assert.False(g.Shows("WTBGPause"));
            Assert.True(g.Shows("Уровень перезапущен"));
            Assert.Equal(new Point(32, 32), Ship);
            Fly(Keys.S);
            Assert.Equal(new Point(32, 102), Ship);

            // Leave: the menu, without the level.
            g.Press(Keys.Escape);
            g.Click(525, 465);
            Assert.True(g.Shows("texture WTBGMain"));
            Assert.False(g.Shows("WTBGPause"));
            Assert.False(g.Shows("Первый полёт"));
        }

        [Fact]
        public void LosingAllHealthRestartsTheLevel()
        {
            StartLevel();
            // Open the switchable part of wall A (tile 9, drawn near the start) first.
            Until(1.1);
            HopTo(64, 160);
            HopTo(32, 102);
            Assert.Equal(0, g.Provider.Drawn.Count(d => d.StartsWith("part 9 ")));
            // Into the left border wall, 16 health a hit on the first level.
            for (int i = 0; i < 7; i++)
            {
                g.Press(Keys.A);
                g.Tick(4);
            }
            Assert.Equal(new[] { 100, 84, 68, 52, 36, 20, 4, -12, 100 }, health);
            Assert.Equal(new Point(32, 32), Ship);
            Assert.True(g.Shows("Уровень перезапущен"));
            Assert.Equal(3, g.Provider.Drawn.Count(d => d.StartsWith("part 9 ")));
            // The reloaded flash blocks switch once in 3 s, as before: no toggle of the old ones is left.
            WTMapObject flash = map.mo.OfType<WTBlockFlash>().First();
            var states = new List<WTTypeBlocks>();
            for (int i = 0; i < 150; i++, g.Tick())
                if (states.Count == 0 || states.Last() != flash.typeBlock) states.Add(flash.typeBlock);
            Assert.Equal(2, states.Count);
        }

        [Fact]
        public void ReachingTheFinishShowsTheVictoryAddsTheScoreAndKeepsTheBestTime()
        {
            StartLevel();
            Watch("WTSpareGet", "WTSecretDone");
            HopTo(80, 48);
            HopTo(250, 256);
            Fly(Keys.D);
            Assert.Equal(new[] { "WTSpareGet", "WTSecretDone" }, events);
            HopTo(352, 352);
            g.Tick();

            Assert.True(g.Shows("texture WTBGVictory"));
            Assert.True(g.Shows("ПОБЕДА!   Первый полёт"));
            Assert.True(g.Shows("Время прохождения уровня " + time));
            Assert.True(g.Shows("Запчасти 1 из 2"));
            // 1 secret * 100 + 1 of 2 spares * 500 + the map's 500 + 300 for gold (under 40 s)
            Assert.True(g.Shows("Общая сумма полученных очков за прохождение уровня 1150"));
            var score = IntegerEventArgs.Send(0);
            g.Controller.StartEvent("WTScoreGet", this, score);
            Assert.Equal(1150, score.i);
            Assert.Equal(time, WTModule.Maps[0].MapTimeBest);

            g.Click(810, 640);
            Assert.True(g.Shows("texture WTBGMain"));
            Assert.False(g.Shows("WTBGVictory"));
        }
    }
}
