using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Base.Controller.Events;
using Base.Model;
using Base.View;

namespace Base.Controller
{
    /// <summary>
    /// Named events and their handlers, two stores of events to start later, the input state and
    /// the game loop. Each Tick fires the operative store, the stored events that are due,
    /// "Cursor" and "Keyboard", then "BeginLoop", and draws the view.
    /// </summary>
    public class TController
    {
        /// <summary>
        /// Milliseconds between two loop ticks.
        /// </summary>
        public const int LoopInterval = 20;

        private class StoredItem
        {
            public object Owner;
            public StoredEventEventArgs Event;
            public DateTime Due;
        }

        private readonly Dictionary<string, List<EventHandler<EventArgs>>> _events = new Dictionary<string, List<EventHandler<EventArgs>>>();
        private readonly Dictionary<string, Stack<List<EventHandler<EventArgs>>>> _pushed = new Dictionary<string, Stack<List<EventHandler<EventArgs>>>>();
        private readonly List<StoredItem> _store = new List<StoredItem>();
        private readonly List<StoredItem> _operativeStore = new List<StoredItem>();

        private readonly HashSet<Keys> _keysDown = new HashSet<Keys>();
        /// <summary>
        /// Pressed since the last tick, so a click released before the tick is still seen once.
        /// </summary>
        private readonly HashSet<Keys> _keysPressed = new HashSet<Keys>();
        /// <summary>
        /// Taken by KeyboardClear; hidden until pressed again.
        /// </summary>
        private readonly HashSet<Keys> _keysCleared = new HashSet<Keys>();
        private InputEventArgs _input;
        private Point? _cursorScreen;
        private Point _cursorClient;
        private DateTime _now = DateTime.Now;

        internal TView View;
        internal TModel Model;

        public void AddEventHandler(string name, EventHandler<EventArgs> handler)
        {
            List<EventHandler<EventArgs>> handlers;
            if (!_events.TryGetValue(name, out handlers))
            {
                handlers = new List<EventHandler<EventArgs>>();
                _events.Add(name, handlers);
            }
            handlers.Add(handler);
        }

        /// <summary>
        /// Delegates compare by target and method, so a new delegate of the same method removes
        /// what it added.
        /// </summary>
        public void RemoveEventHandler(string name, EventHandler<EventArgs> handler)
        {
            List<EventHandler<EventArgs>> handlers;
            if (_events.TryGetValue(name, out handlers))
            {
                handlers.Remove(handler);
            }
        }

        /// <summary>
        /// Calls the handlers of name in the order they were added. A handler removed by an
        /// earlier one of the same dispatch is skipped; one added during it runs from the next
        /// dispatch on.
        /// </summary>
        public void StartEvent(string name, object sender, EventArgs e)
        {
            List<EventHandler<EventArgs>> handlers;
            if (!_events.TryGetValue(name, out handlers)) return;
            foreach (EventHandler<EventArgs> handler in handlers.ToArray())
            {
                if (_events.TryGetValue(name, out handlers) && handlers.Contains(handler))
                {
                    handler(sender, e);
                }
            }
        }

        /// <summary>
        /// Drops every handler of name and every stored event of that name still waiting in
        /// either store.
        /// </summary>
        public void RemoveEvent(string name)
        {
            _events.Remove(name);
            _store.RemoveAll(s => s.Event.Name == name);
            _operativeStore.RemoveAll(s => s.Event.Name == name);
        }

        /// <summary>
        /// Sets the current handlers of name aside; name starts again with none.
        /// </summary>
        public void PushEventHandlers(string name)
        {
            Stack<List<EventHandler<EventArgs>>> stack;
            if (!_pushed.TryGetValue(name, out stack))
            {
                stack = new Stack<List<EventHandler<EventArgs>>>();
                _pushed.Add(name, stack);
            }
            List<EventHandler<EventArgs>> handlers;
            stack.Push(_events.TryGetValue(name, out handlers) ? handlers : new List<EventHandler<EventArgs>>());
            _events[name] = new List<EventHandler<EventArgs>>();
        }

        /// <summary>
        /// Brings back the handlers set aside by the last PushEventHandlers of name, dropping
        /// those added since.
        /// </summary>
        public void PopEventHandlers(string name)
        {
            Stack<List<EventHandler<EventArgs>>> stack;
            if (_pushed.TryGetValue(name, out stack) && stack.Count > 0)
            {
                _events[name] = stack.Pop();
            }
        }

        /// <summary>
        /// Starts the event once its delay, counted from the last tick, is over.
        /// </summary>
        public void AddToStore(object owner, StoredEventEventArgs storedEvent)
        {
            _store.Add(new StoredItem { Owner = owner, Event = storedEvent, Due = _now + storedEvent.Delay });
        }

        /// <summary>
        /// Starts the event at the next tick, outside the dispatch that stored it.
        /// </summary>
        public void AddToOperativeStore(object owner, StoredEventEventArgs storedEvent)
        {
            _operativeStore.Add(new StoredItem { Owner = owner, Event = storedEvent, Due = _now });
        }

        /// <summary>
        /// Every key down now is not seen again, by the rest of this dispatch or by later ticks,
        /// until it is pressed again.
        /// </summary>
        public void KeyboardClear()
        {
            _keysCleared.UnionWith(_keysDown);
            _keysCleared.UnionWith(_keysPressed);
            if (_input != null) _input.Clear();
        }

        /// <summary>
        /// A repeat of a key already down changes nothing.
        /// </summary>
        public void KeyDown(Keys key)
        {
            if (!_keysDown.Add(key)) return;
            _keysPressed.Add(key);
            _keysCleared.Remove(key);
        }

        public void KeyUp(Keys key)
        {
            _keysDown.Remove(key);
        }

        /// <summary>
        /// One line for each event with its number of handlers, then one for each stored event
        /// still waiting.
        /// </summary>
        public IEnumerable<string> GetInfo()
        {
            List<string> info = _events.Select(p => p.Key + " " + p.Value.Count).ToList();
            info.AddRange(_operativeStore.Concat(_store).Select(s => "stored " + s.Event.Name + " " + s.Due.ToString("HH:mm:ss.fff") + " " + s.Owner));
            return info;
        }

        /// <summary>
        /// Creates each TModule subclass of the assembly and sets it up once, in the order of
        /// ModuleType, so the common modules that make the base layers come before those that add
        /// layers beside them.
        /// </summary>
        public void LoadModules(Assembly assembly)
        {
            List<TModule> created = assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(TModule)) && !t.IsAbstract)
                .Select(t => (TModule)Activator.CreateInstance(t, true))
                .OrderBy(m => m.ModuleType).ThenBy(m => m.GetType().FullName).ToList();
            foreach (TModule module in created)
            {
                module.SetUp(this, View);
            }
        }

        /// <summary>
        /// One pass of the game loop at the time now, with the cursor at the given screen point.
        /// </summary>
        public void Tick(DateTime now, Point cursor)
        {
            _now = now;
            // Events stored while these run wait for the next tick; one removed by RemoveEvent
            // meanwhile is not started.
            foreach (StoredItem item in _operativeStore.ToList())
            {
                if (_operativeStore.Remove(item)) Start(item);
            }
            foreach (StoredItem item in _store.Where(s => s.Due <= now).OrderBy(s => s.Due).ToList())
            {
                if (_store.Remove(item)) Start(item);
            }
            ReadInput(cursor);
            StartEvent("BeginLoop", this, EventArgs.Empty);
            if (View != null) View.Draw();
        }

        private void Start(StoredItem item)
        {
            StartEvent(item.Event.Name, item.Event.Sender, item.Event.Args);
        }

        /// <summary>
        /// "Cursor" fires when the cursor has moved, in client coordinates; "Keyboard" fires while
        /// any key or button not taken by KeyboardClear is down.
        /// </summary>
        private void ReadInput(Point cursor)
        {
            if (_cursorScreen != cursor)
            {
                _cursorScreen = cursor;
                PointEventArgs point = PointEventArgs.Set(cursor.X, cursor.Y);
                // The provider turns the screen point into client coordinates in place.
                StartEvent("CursorCoordinates", this, point);
                _cursorClient = point.Pt;
                StartEvent("Cursor", this, point);
            }
            HashSet<Keys> keys = new HashSet<Keys>(_keysDown);
            keys.UnionWith(_keysPressed);
            keys.ExceptWith(_keysCleared);
            _keysPressed.Clear();
            _input = new InputEventArgs(keys, _cursorClient.X, _cursorClient.Y);
            if (keys.Count > 0) StartEvent("Keyboard", this, _input);
        }
    }
}
