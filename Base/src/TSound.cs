/*
 * Connects controller sound events to a back end that a subclass supplies. SetEvents stores the
 * controller and subscribes three private handlers. Each handler casts its event arguments and
 * calls the abstract Load, Unload or Start. SetEvents must run before ClearLinks, because
 * ClearLinks uses the stored controller.
 */
using System;
using Base.Controller;
using Base.Controller.Events;

namespace Base
{
    /// <summary>
    /// Sound output served through the controller: "SoundLoad" links a name to a file,
    /// "SoundStart" plays it and "SoundUnload" forgets it.
    /// </summary>
    public abstract class TSound
    {
        protected TController _controller;

        public void SetEvents(TController controller)
        {
            _controller = controller;
            _controller.AddEventHandler("SoundLoad", SoundLoad);
            _controller.AddEventHandler("SoundUnload", SoundUnload);
            _controller.AddEventHandler("SoundStart", SoundStart);
        }

        /// <summary>
        /// Removes the same three handlers, so this instance receives no more sound events; the
        /// controller reference stays stored.
        /// </summary>
        public virtual void ClearLinks()
        {
            _controller.RemoveEventHandler("SoundLoad", SoundLoad);
            _controller.RemoveEventHandler("SoundUnload", SoundUnload);
            _controller.RemoveEventHandler("SoundStart", SoundStart);
        }

        private void SoundLoad(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException unless the sender passed SoundLinkEventArgs;
            // the two handlers below likewise require MessageEventArgs.
            SoundLinkEventArgs link = (SoundLinkEventArgs)e;
            Load(link.SoundName, link.FileName);
        }

        private void SoundUnload(object sender, EventArgs e)
        {
            Unload(((MessageEventArgs)e).Message);
        }

        private void SoundStart(object sender, EventArgs e)
        {
            Start(((MessageEventArgs)e).Message);
        }

        protected abstract void Load(string soundName, string fileName);

        protected abstract void Unload(string soundName);

        protected abstract void Start(string soundName);

        protected abstract void Stop(string soundName);
    }
}
