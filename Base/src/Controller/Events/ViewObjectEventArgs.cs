using System;
using Base.View;

namespace Base.Controller.Events
{
    /// <summary>
    /// Names a layer and a view object for "ViewAddObject" and "ViewDelObject".
    /// </summary>
    public class ViewObjectEventArgs : EventArgs
    {
        public string LayerName { get; private set; }
        public TViewObject ViewObject { get; private set; }

        public static ViewObjectEventArgs vObj(string layerName, TViewObject viewObject)
        {
            return new ViewObjectEventArgs { LayerName = layerName, ViewObject = viewObject };
        }
    }
}
