/*
 * Specifies TController's dispatch rules with xUnit. The tests cover delayed and operative event
 * stores, handler changes during a dispatch, event removal, handler stacks, and the keyboard and
 * cursor events that Tick raises. Each test gets a fresh controller and a log that its handlers
 * append to, and asserts the order of entries. Time advances only through the DateTime passed to
 * Tick, so delays are checked without waiting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Base.Controller;
using Base.Controller.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ControllerTests
    {
        readonly TController c = new TController();
        readonly DateTime t0 = new DateTime(2026, 1, 1);
        readonly List<string> log = new List<string>();

        /// <summary>
        /// Returns a new delegate on every call, so two handlers logging the same text are still
        /// distinct to RemoveEventHandler.
        /// </summary>
        EventHandler<EventArgs> Log(string text)
        {
            return (o, e) => log.Add(text);
        }

        [Fact]
        public void StoredEventFiresOnceWhenItsDelayIsOver()
        {
            c.AddEventHandler("Later", Log("later"));
            // Stored after a Tick at t0, the event is due 150 ms later. It is not fired at 140 ms,
            // fires once at 160 ms, and does not fire again at 5 s.
            c.Tick(t0, Point.Empty);
            c.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(150, "Later", this, EventArgs.Empty));
            c.Tick(t0.AddMilliseconds(140), Point.Empty);
            Assert.Empty(log);
            c.Tick(t0.AddMilliseconds(160), Point.Empty);
            c.Tick(t0.AddSeconds(5), Point.Empty);
            Assert.Equal(new[] { "later" }, log);
        }

        [Fact]
        public void OperativeStoreFiresAtTheNextTickOutsideTheDispatch()
        {
            // A queued event never runs inside the current dispatch. "Next" waits for the first
            // Tick, and "Last", queued while that Tick runs "Next", waits for the second.
            c.AddEventHandler("Now", (o, e) =>
            {
                c.AddToOperativeStore("Now", StoredEventEventArgs.Stored("Next", this, EventArgs.Empty));
                log.Add("now");
            });
            c.AddEventHandler("Next", (o, e) =>
            {
                log.Add("next");
                c.AddToOperativeStore(this, StoredEventEventArgs.Stored("Last", this, EventArgs.Empty));
            });
            c.AddEventHandler("Last", Log("last"));
            c.StartEvent("Now", this, EventArgs.Empty);
            Assert.Equal(new[] { "now" }, log);
            c.Tick(t0, Point.Empty);
            Assert.Equal(new[] { "now", "next" }, log);
            c.Tick(t0, Point.Empty);
            Assert.Equal(new[] { "now", "next", "last" }, log);
        }

        [Fact]
        public void HandlersChangedDuringADispatchTakeEffectSafely()
        {
            // Removing second during the dispatch keeps it from running in that same round. The
            // handler added during the round runs only from the next dispatch on.
            EventHandler<EventArgs> second = Log("second");
            c.AddEventHandler("E", (o, e) =>
            {
                log.Add("first");
                c.RemoveEventHandler("E", second);
                c.AddEventHandler("E", Log("added"));
            });
            c.AddEventHandler("E", second);
            c.StartEvent("E", this, EventArgs.Empty);
            Assert.Equal(new[] { "first" }, log);
            log.Clear();
            c.StartEvent("E", this, EventArgs.Empty);
            Assert.Equal(new[] { "first", "added" }, log);
        }

        [Fact]
        public void RemoveEventDropsHandlersAndQueuedEvents()
        {
            c.AddEventHandler("Shoot", Log("shoot"));
            c.AddEventHandler("Other", Log("other"));
            c.Tick(t0, Point.Empty);
            // RemoveEvent drops Shoot's handlers together with its delayed and queued events. The
            // handler added afterwards therefore never sees them, while the queued Other still
            // fires at the Tick.
            c.AddToStore(this, StoredEventEventArgs.StoredSeconds(1, "Shoot", this, EventArgs.Empty));
            c.AddToOperativeStore(this, StoredEventEventArgs.Stored("Shoot", this, EventArgs.Empty));
            c.AddToOperativeStore(this, StoredEventEventArgs.Stored("Other", this, EventArgs.Empty));
            c.RemoveEvent("Shoot");
            c.AddEventHandler("Shoot", Log("new shoot"));
            c.Tick(t0.AddSeconds(2), Point.Empty);
            Assert.Equal(new[] { "other" }, log);
        }

        [Fact]
        public void PushedHandlersComeBackOnPop()
        {
            c.AddEventHandler("Keyboard", Log("menu"));
            // Pushing sets the menu handler aside, so only splash receives Keyboard. Popping
            // restores menu and drops splash, so the log reads splash then menu.
            c.PushEventHandlers("Keyboard");
            c.AddEventHandler("Keyboard", Log("splash"));
            c.StartEvent("Keyboard", this, EventArgs.Empty);
            c.PopEventHandlers("Keyboard");
            c.StartEvent("Keyboard", this, EventArgs.Empty);
            Assert.Equal(new[] { "splash", "menu" }, log);
        }

        [Fact]
        public void KeyboardFiresWhileKeysAreDownAndKeyboardClearHidesThePress()
        {
            // Keyboard fires at a Tick only while a key is down. KeyboardClear in the first
            // handler hides Enter from the second handler and from later ticks. A repeated KeyDown
            // without a KeyUp does not re-arm it, and only a release followed by a new press does,
            // which gives two more entries.
            c.AddEventHandler("Keyboard", (o, e) =>
            {
                log.Add("a:" + ((InputEventArgs)e).IsKeyPressed(Keys.Enter));
                c.KeyboardClear();
            });
            c.AddEventHandler("Keyboard", (o, e) => log.Add("b:" + ((InputEventArgs)e).IsKeyPressed(Keys.Enter)));
            c.Tick(t0, Point.Empty);
            Assert.Empty(log);
            c.KeyDown(Keys.Enter);
            c.Tick(t0, Point.Empty);
            c.Tick(t0, Point.Empty);
            Assert.Equal(new[] { "a:True", "b:False" }, log);
            c.KeyDown(Keys.Enter);
            c.Tick(t0, Point.Empty);
            Assert.Equal(2, log.Count);
            c.KeyUp(Keys.Enter);
            c.KeyDown(Keys.Enter);
            c.Tick(t0, Point.Empty);
            Assert.Equal(4, log.Count);
        }

        [Fact]
        public void AClickReleasedBetweenTicksIsSeenOnce()
        {
            // A press and release that both happen before a Tick still reach the handler once as
            // pressed; the following Tick raises nothing.
            var seen = new List<bool>();
            c.AddEventHandler("Keyboard", (o, e) => seen.Add(((InputEventArgs)e).IsKeyPressed(Keys.LButton)));
            c.KeyDown(Keys.LButton);
            c.KeyUp(Keys.LButton);
            c.Tick(t0, Point.Empty);
            c.Tick(t0, Point.Empty);
            Assert.Equal(new[] { true }, seen);
        }

        [Fact]
        public void CursorFiresOnMovesInClientCoordinates()
        {
            var points = new List<Point>();
            // CursorCoordinates lets a handler turn screen points into client points, here by
            // subtracting 10 and 20, so 110,220 arrives as 100,200. Cursor fires only when the
            // point changes: the repeated 110,220 adds nothing. The point 50,60 becomes 40,40 for
            // both Cursor and the click's Keyboard event.
            c.AddEventHandler("CursorCoordinates", (o, e) => ((PointEventArgs)e).SetCoord(new Point(((PointEventArgs)e).Pt.X - 10, ((PointEventArgs)e).Pt.Y - 20)));
            c.AddEventHandler("Cursor", (o, e) => points.Add(((PointEventArgs)e).Pt));
            c.AddEventHandler("Keyboard", (o, e) => points.Add(new Point(((InputEventArgs)e).cursorX, ((InputEventArgs)e).cursorY)));
            c.Tick(t0, new Point(110, 220));
            c.Tick(t0, new Point(110, 220));
            c.KeyDown(Keys.LButton);
            c.Tick(t0, new Point(50, 60));
            Assert.Equal(new[] { new Point(100, 200), new Point(40, 40), new Point(40, 40) }, points);
        }
    }
}
