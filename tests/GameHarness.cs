using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Base.Controller;
using Base.Model;
using Base.View;
using VisualizationDebug.WalkThrough;

namespace Tests
{
    /// <summary>
    /// The game joined as Program.Main joins it, with the recording back end in place of OpenGL:
    /// controller, model, view, the modules the controller finds, and a clock and input that the
    /// test drives tick by tick. It runs in the test output folder, which holds Resources/.
    /// </summary>
    class GameHarness
    {
        public static readonly string[] SaveFiles = { "player.xml", "playerMaps.xml", "playerUpgrades.xml" };

        public readonly TController Controller = new TController();
        public readonly RecordingProvider Provider = new RecordingProvider();
        public DateTime Now = new DateTime(2026, 1, 1);
        public Point Cursor = new Point(1, 1);

        public GameHarness(bool keepSaves = false)
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (!keepSaves) foreach (string file in SaveFiles) File.Delete(file);
            WTModule.Maps = new List<WTMapInfo>();
            WTModule.Upgrades = new Dictionary<EnumUpgrades, WTUpgradeInfo>();
            new TModel(Controller);
            new TView(Controller, Provider);
            Provider.InitVisualization(Controller);
            Controller.LoadModules(typeof(WTModule).Assembly);
        }

        public void Tick(int ticks = 1)
        {
            for (int i = 0; i < ticks; i++)
            {
                Now = Now.AddMilliseconds(TController.LoopInterval);
                Controller.Tick(Now, Cursor);
            }
        }

        /// <summary>
        /// Holds the key for the given ticks (views that throttle keys act on every fifth tick).
        /// </summary>
        public void Press(Keys key, int ticks = 6)
        {
            Controller.KeyDown(key);
            Tick(ticks);
            Controller.KeyUp(key);
            Tick();
        }

        public void Click(int x, int y, Keys button = Keys.LButton)
        {
            Cursor = new Point(x, y);
            Tick();
            Controller.KeyDown(button);
            Controller.KeyUp(button);
            Tick(2);
        }

        /// <summary>
        /// Ends the splash with a key and lands in the menu.
        /// </summary>
        public void ToMenu()
        {
            Tick();
            Press(Keys.Space, 1);
            Tick(2);
        }

        public bool Shows(string text)
        {
            return Provider.Drawn.Any(d => d.Contains(text));
        }

        /// <summary>
        /// The window closing, as the OpenGL back end reports it.
        /// </summary>
        public void Close()
        {
            Controller.StartEvent("ExitProgramm", this, EventArgs.Empty);
        }
    }
}
