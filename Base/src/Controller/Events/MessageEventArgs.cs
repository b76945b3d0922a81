using System;

namespace Base.Controller.Events
{
    /// <summary>
    /// Carries one string: a sound name, a layer name, a window title.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public static MessageEventArgs Msg(string message)
        {
            return new MessageEventArgs { Message = message };
        }
    }
}
