using System;

namespace Base.Controller.Events
{
    /// <summary>
    /// Links a sound name to the file that plays under it ("SoundLoad").
    /// </summary>
    public class SoundLinkEventArgs : EventArgs
    {
        public string SoundName { get; private set; }
        public string FileName { get; private set; }

        public static SoundLinkEventArgs Link(string soundName, string fileName)
        {
            return new SoundLinkEventArgs { SoundName = soundName, FileName = fileName };
        }
    }
}
