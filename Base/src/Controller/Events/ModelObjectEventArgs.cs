/*
 * Carries one TModelObject through a controller event; Create is the only way to set it, because
 * the setter is private.
 */
using System;
using Base.Model;

namespace Base.Controller.Events
{
    public class ModelObjectEventArgs : EventArgs
    {
        public TModelObject modelObject { get; private set; }

        public static ModelObjectEventArgs Create(TModelObject modelObject)
        {
            return new ModelObjectEventArgs { modelObject = modelObject };
        }
    }
}
