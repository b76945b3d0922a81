/*
 * Tests TView's layers and drawing with a RecordingProvider. The Label view object prints its text
 * at 0,0, counts its Init calls and can run an action while it is drawn. One controller Tick draws
 * one frame, so each assert reads p.Drawn for that frame. ModuleTests checks that LoadModules
 * finds the TModule subclasses in an assembly and sets each one up once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.View;
using Xunit;

namespace Tests
{
    public class ViewTests
    {
        class Label : TViewObject
        {
            readonly string text;
            public int Inits;
            public Action Drawing = () => { };
            /// <summary>
            /// Calling Show in the constructor makes a label drawable as soon as it is on a shown
            /// layer.
            /// </summary>
            public Label(TController controller, string text) : base(controller) { this.text = text; Show(); }
            public override void Init(TVisualizationProvider visualizationProvider) { Inits++; }
            protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view) { visualizationProvider.Print(0, 0, text); Drawing(); }
        }

        readonly TController c = new TController();
        readonly RecordingProvider p = new RecordingProvider();
        readonly TView view;

        public ViewTests()
        {
            view = new TView(c, p);
        }

        Label Add(string layer, string text)
        {
            var label = new Label(c, text);
            c.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(layer, label));
            return label;
        }

        void Tick()
        {
            c.Tick(DateTime.Now, Point.Empty);
        }

        [Fact]
        public void LayersDrawInOrderAndOnlyWhenShown()
        {
            view.CreateBaseLayers();
            // Menu is added hidden and Pause shown. The second CreateBaseLayers call must leave
            // these layers in place for the order asserted below to hold.
            view.AddLayer("Menu", TViewLayersNames.GameTop, 1, false);
            view.AddLayer("Pause", TViewLayersNames.Background, 1);
            view.CreateBaseLayers();
            Add("Menu", "menu");
            Add(TViewLayersNames.GameTop, "top");
            Add("Pause", "pause");
            Label hidden = Add(TViewLayersNames.Game, "game");
            Label bg = Add(TViewLayersNames.Background, "bg");
            hidden.Hide();
            Tick();
            // Layers draw from Background through Pause to GameTop. Menu's layer is hidden and the
            // game label is hidden on its own, so neither prints; each object is initialised once.
            Assert.Equal(new[] { "print 0,0 bg", "print 0,0 pause", "print 0,0 top" }, p.Drawn);
            Assert.True(bg.LayerVisible);
            Assert.Equal(1, bg.Inits);

            // After Menu is shown and Background hidden, bg is skipped and reports LayerVisible
            // false. Deleting hidden from layers it was never added to changes nothing.
            c.StartEvent("ViewShowLayer", this, MessageEventArgs.Msg("Menu"));
            c.StartEvent("ViewHideLayer", this, MessageEventArgs.Msg(TViewLayersNames.Background));
            c.StartEvent("ViewDelObject", this, ViewObjectEventArgs.vObj("Pause", hidden));
            c.StartEvent("ViewDelObject", this, ViewObjectEventArgs.vObj(TViewLayersNames.GameTop, hidden));
            Tick();
            Assert.Equal(new[] { "print 0,0 pause", "print 0,0 top", "print 0,0 menu" }, p.Drawn);
            Assert.False(bg.LayerVisible);
        }

        [Fact]
        public void ObjectsRemovedWhileDrawingAreNotDrawn()
        {
            view.CreateBaseLayers();
            Label first = Add(TViewLayersNames.Game, "first");
            Label second = Add(TViewLayersNames.Game, "second");
            // Deleting second while the Game layer is being drawn keeps it out of that same frame.
            first.Drawing = () => c.StartEvent("ViewDelObject", this, ViewObjectEventArgs.vObj(TViewLayersNames.Game, second));
            Tick();
            Assert.Equal(new[] { "print 0,0 first" }, p.Drawn);
            Assert.False(second.LayerVisible);
        }

        [Fact]
        public void PrintWithoutPositionGoesOnWhereTheLastPrintEnded()
        {
            p.Print(10, 20, "abc");
            p.Print("de");
            Assert.Equal(new[] { "print 10,20 abc", "print 34,20 de" }, p.Drawn);
        }

        [Fact]
        public void RoundedTextureClearsOnlyOutsideTheInscribedCircle()
        {
            // Builds an 8 by 8 RGBA image with every byte at 255 and pins it, so the GC cannot
            // move it while Modify writes through its raw address.
            byte[] pixels = new byte[8 * 8 * 4];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = 255;
            GCHandle h = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try { new TPTRounded().Modify(h.AddrOfPinnedObject(), 8, 8, 32, Color.Empty, Color.Empty); }
            finally { h.Free(); }
            Func<int, int, byte> alpha = (x, y) => pixels[(y * 8 + x) * 4 + 3];
            // Corner alpha is cleared, while the centre 4,4 and the edge midpoint 0,4 stay opaque;
            // the red byte of pixel 0,0 is untouched.
            Assert.Equal(0, alpha(0, 0));
            Assert.Equal(0, alpha(7, 7));
            Assert.Equal(255, alpha(4, 4));
            Assert.Equal(255, alpha(0, 4));
            Assert.Equal(255, pixels[0]);
        }
    }

    public class ModuleTests
    {
        public static readonly List<string> SetUps = new List<string>();

        abstract class Recording : TModule
        {
            protected override void SetUpController(TController controller) { SetUps.Add(GetType().Name + " controller"); }
            /// <summary>
            /// Records whether the controller passed to SetUpView is the one the module already
            /// stored.
            /// </summary>
            protected override void SetUpView(TView view, TController controller) { SetUps.Add(GetType().Name + " view " + (_controller == controller)); }
        }

        /// <summary>
        /// Second sets a ModuleType while First keeps the default. The expected log has First's
        /// controller and view set-up before Second's, each exactly once.
        /// </summary>
        class Second : Recording { public Second() { ModuleType = TModuleTypes.WT; } }
        class First : Recording { }

        [Fact]
        public void ModulesAreFoundAndSetUpOnceInTypeOrder()
        {
            var c = new TController();
            new TView(c, new RecordingProvider());
            // SetUps is static and shared, so it is cleared after the view is built and before the
            // modules load.
            SetUps.Clear();
            c.LoadModules(typeof(ModuleTests).Assembly);
            Assert.Equal(new[] { "First controller", "First view True", "Second controller", "Second view True" }, SetUps);
        }
    }
}
