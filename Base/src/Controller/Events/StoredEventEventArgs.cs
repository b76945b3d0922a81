using System;

namespace Base.Controller.Events
{
    /// <summary>
    /// An event to be started later by the controller: its name, sender and arguments, and how
    /// long after being stored it is due.
    /// </summary>
    public class StoredEventEventArgs : EventArgs
    {
        public string Name { get; private set; }
        public object Sender { get; private set; }
        public EventArgs Args { get; private set; }
        public TimeSpan Delay { get; private set; }

        public static StoredEventEventArgs Stored(string name, object sender, EventArgs args)
        {
            return new StoredEventEventArgs { Name = name, Sender = sender, Args = args, Delay = TimeSpan.Zero };
        }

        public static StoredEventEventArgs StoredSeconds(int seconds, string name, object sender, EventArgs args)
        {
            StoredEventEventArgs e = Stored(name, sender, args);
            e.Delay = TimeSpan.FromSeconds(seconds);
            return e;
        }

        public static StoredEventEventArgs StoredMilliseconds(int milliseconds, string name, object sender, EventArgs args)
        {
            StoredEventEventArgs e = Stored(name, sender, args);
            e.Delay = TimeSpan.FromMilliseconds(milliseconds);
            return e;
        }
    }
}
