using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Base.Controller.Events;
using VisualizationDebug.WalkThrough;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        const string Background = "texture WTBGMain";

        /// <summary>
        /// Shops and map lists act on every fifth Keyboard event: five ticks held act exactly once.
        /// </summary>
        static void Hold(GameHarness h, Keys key, int x, int y)
        {
            h.Cursor = new Point(x, y);
            h.Press(key, 5);
        }

        static void AddScore(GameHarness h, int score)
        {
            h.Controller.StartEvent("WTScoreAdd", h, IntegerEventArgs.Send(score));
        }

        /// <summary>
        /// A description with a run of 50 characters and no space is cut at 40. The description is
        /// put back, as a purchase writes the upgrades into Resources/.
        /// </summary>
        static void ShowsLongWordWrapped(GameHarness h, object info, string property)
        {
            var description = info.GetType().GetProperty(property);
            object text = description.GetValue(info);
            description.SetValue(info, new string('x', 50) + " end");
            try
            {
                h.Tick();
                Assert.True(h.Shows(new string('x', 40)));
                Assert.True(h.Shows(" " + new string('x', 10) + " end"));
            }
            finally
            {
                description.SetValue(info, text);
            }
        }

        [Fact]
        public void SplashRunsUntilAnyKeyThenTheMenuStarts()
        {
            var h = new GameHarness();
            h.Tick(500);
            Assert.True(h.Shows("Нажмите кнопку Any Key"));
            Assert.False(h.Shows(Background));
            h.Press(Keys.Q, 1);
            Assert.False(h.Shows("Нажмите кнопку Any Key"));
            Assert.True(h.Shows(Background));
        }

        [Fact]
        public void MenuShowsBackgroundButtonsAndHints()
        {
            var h = new GameHarness();
            h.ToMenu();
            Assert.True(h.Shows(Background));
            foreach (string underline in new[] { "box 400,238 250x2", "box 400,318 250x2", "box 400,388 250x2", "box 100,738 450x2" })
                Assert.True(h.Shows(underline), underline);
            Assert.True(h.Shows("Очки: 0"));
            Assert.True(h.Shows("Куплено улучшений: 0 из 17"));
            Assert.False(h.Shows("Можно купить"));

            // The hints follow the score when the menu comes back (here from the shop by right click).
            AddScore(h, 700);
            h.Click(500, 360);
            Hold(h, Keys.RButton, 500, 360);
            Assert.True(h.Shows(Background));
            Assert.True(h.Shows("Очки: 700"));
            Assert.True(h.Shows("Можно купить улучшений: 9"));
        }

        [Fact]
        public void ShopBuysWhatTheScoreCoversAndEscapeReturnsToTheMenu()
        {
            var h = new GameHarness();
            h.ToMenu();
            AddScore(h, 800);
            h.Click(500, 360);
            Assert.False(h.Shows(Background));
            Assert.True(h.Shows("денег : 800"));
            foreach (string name in Enum.GetNames(typeof(EnumUpgrades)))
                Assert.True(h.Shows(name), name);
            ShowsLongWordWrapped(h, WTModule.Upgrades[EnumUpgrades.Warheads1], "Description");

            // A click on the Kadmium row (300) buys it; a second click does not buy it again.
            Hold(h, Keys.LButton, 200, 130 + 32 * 5 + 16);
            Assert.True(h.Shows("денег : 500"));
            Assert.True(h.Shows("print 72,292 +"));
            Assert.True(h.Shows("Улучшение приобретено"));
            Hold(h, Keys.LButton, 200, 130 + 32 * 5 + 16);
            Assert.True(h.Shows("денег : 500"));
            Assert.True(h.Shows("print 72,292 +"));

            // Logistics (1000) is more than is left: nothing is bought, and the help button
            // hidden under its row does not take the click.
            Hold(h, Keys.LButton, 200, 130 + 32 * 16 + 16);
            Assert.True(h.Shows("денег : 500"));
            Assert.False(h.Shows("print 72,644 +"));
            Assert.True(h.Shows("Не приобретено"));
            Assert.False(h.Shows("ПОМОЩЬ"));

            // S wraps to the first one, Warheads1 (300), and Enter buys it.
            Hold(h, Keys.S, 600, 700);
            Hold(h, Keys.Enter, 600, 700);
            Assert.True(h.Shows("денег : 200"));
            Assert.True(h.Shows("print 72,132 +"));

            Hold(h, Keys.Escape, 600, 700);
            Assert.True(h.Shows(Background));
            Assert.False(h.Shows("денег"));
            Assert.True(h.Shows("Очки: 200"));
            Assert.True(h.Shows("Куплено улучшений: 2 из 17"));
        }

        [Fact]
        public void MapsListSelectsEditsAndStartsALevel()
        {
            var started = new List<int>();
            var h = new GameHarness();
            h.Controller.AddEventHandler("WTStartGameLevel", (o, e) => started.Add(((IntegerEventArgs)e).i));
            h.ToMenu();
            h.Click(500, 290);
            Assert.False(h.Shows(Background));
            foreach (string name in new[] { "Первый полёт", "Переключатели", "Турели" })
                Assert.True(h.Shows(name), name);
            Assert.True(h.Shows("print 350,608 1. Первый полёт"));
            ShowsLongWordWrapped(h, WTModule.Maps[0], "MapDescription");

            // W and S wrap around the list.
            Hold(h, Keys.W, 900, 700);
            Assert.True(h.Shows("print 350,608 3. Турели"));
            Hold(h, Keys.S, 900, 700);
            Assert.True(h.Shows("print 350,608 1. Первый полёт"));

            // A stops at column 0; D moves to column 1, where W raises the selected map's score.
            Hold(h, Keys.A, 900, 700);
            Assert.True(h.Shows("line 30,137 50,137"));
            Hold(h, Keys.D, 900, 700);
            Assert.True(h.Shows("line 50,137 100,137"));
            Hold(h, Keys.W, 900, 700);
            Assert.True(h.Shows("print 50,120   600"));
            Assert.True(h.Shows("print 350,608 1. Первый полёт"));
            for (int i = 0; i < 7; i++) Hold(h, Keys.D, 900, 700);
            Assert.True(h.Shows("line 445,137 485,137"));

            // The first click on another row selects it, the second starts it.
            Hold(h, Keys.LButton, 300, 150);
            Assert.True(h.Shows("print 350,608 2. Переключатели"));
            Assert.Empty(started);
            Hold(h, Keys.LButton, 300, 150);
            Assert.Equal(new[] { 1 }, started);
            Assert.False(h.Shows("2. Переключатели"));

            // Enter, or a click on the row chosen with W/S, starts the selected map.
            foreach (Action<GameHarness> start in new Action<GameHarness>[] { g => Hold(g, Keys.Enter, 900, 700), g => Hold(g, Keys.LButton, 300, 170) })
            {
                h = new GameHarness();
                h.Controller.AddEventHandler("WTStartGameLevel", (o, e) => started.Add(((IntegerEventArgs)e).i));
                h.ToMenu();
                h.Click(500, 290);
                Hold(h, Keys.W, 900, 700);
                start(h);
            }
            Assert.Equal(new[] { 1, 2, 2 }, started);
        }

        [Fact]
        public void HelpShowsUntilAnyKey()
        {
            var h = new GameHarness();
            h.ToMenu();
            h.Click(300, 700);
            Assert.True(h.Shows("ПОМОЩЬ ПО ИГРЕ"));
            Assert.False(h.Shows(Background));
            h.Press(Keys.Z, 1);
            Assert.False(h.Shows("ПОМОЩЬ ПО ИГРЕ"));
            Assert.True(h.Shows(Background));
        }

        [Fact]
        public void ProgressIsSavedOnCloseReadBackAndDroppedWhenEdited()
        {
            var h = new GameHarness();
            h.ToMenu();
            AddScore(h, 800);
            h.Click(500, 360);
            Hold(h, Keys.Enter, 600, 700);
            Hold(h, Keys.Escape, 600, 700);
            h.Click(500, 210);
            h.Controller.StartEvent("WTLevelTimerValueSet", h, TimeSpanEventArgs.Send(TimeSpan.FromSeconds(70)));
            foreach (string file in GameHarness.SaveFiles) File.Delete(file);
            h.Close();
            foreach (string file in GameHarness.SaveFiles) Assert.True(File.Exists(file), file);
            // An XML declaration before the root, as editors write one, is read past.
            foreach (string file in GameHarness.SaveFiles) File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + File.ReadAllText(file));

            h = new GameHarness(keepSaves: true);
            h.ToMenu();
            Assert.True(h.Shows("Очки: 500"));
            Assert.True(h.Shows("Куплено улучшений: 1 из 17"));
            h.Click(500, 290);
            Assert.True(h.Shows("Время прохождения 01:10"));

            string player = File.ReadAllText("player.xml");
            Assert.Contains("score=\"500\"", player);
            File.WriteAllText("player.xml", player.Replace("score=\"500\"", "score=\"5000\""));
            h = new GameHarness(keepSaves: true);
            h.ToMenu();
            Assert.True(h.Shows("Очки: 0"));
            Assert.True(h.Shows("Куплено улучшений: 0 из 17"));
        }
    }
}
