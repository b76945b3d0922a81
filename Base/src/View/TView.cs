using System.Collections.Generic;
using System.Linq;
using Base.Controller;
using Base.Controller.Events;

namespace Base.View
{
    /// <summary>
    /// Named layers of view objects, drawn in layer order. It registers itself with the controller,
    /// which draws it every loop tick, and serves "ViewAddObject", "ViewDelObject",
    /// "ViewShowLayer" and "ViewHideLayer".
    /// </summary>
    public class TView
    {
        internal class Layer
        {
            public string Name;
            public bool Visible;
            public readonly List<TViewObject> Objects = new List<TViewObject>();
        }

        private readonly TVisualizationProvider _provider;
        private readonly List<Layer> _layers = new List<Layer>();

        public TView(TController controller, TVisualizationProvider visualizationProvider)
        {
            _provider = visualizationProvider;
            controller.View = this;
            controller.AddEventHandler("ViewAddObject", (o, e) => AddObject(e as ViewObjectEventArgs));
            controller.AddEventHandler("ViewDelObject", (o, e) => DelObject(e as ViewObjectEventArgs));
            controller.AddEventHandler("ViewShowLayer", (o, e) => ShowLayer(((MessageEventArgs)e).Message));
            controller.AddEventHandler("ViewHideLayer", (o, e) => HideLayer(((MessageEventArgs)e).Message));
        }

        /// <summary>
        /// Makes "Background", "Game" and "GameTop" in that order; layers that exist are left as
        /// they are.
        /// </summary>
        public void CreateBaseLayers()
        {
            foreach (string name in new[] { TViewLayersNames.Background, TViewLayersNames.Game, TViewLayersNames.GameTop })
            {
                if (Find(name) == null) _layers.Add(new Layer { Name = name, Visible = true });
            }
        }

        /// <summary>
        /// Puts the new layer shift places after the anchor layer, or last when there is no such
        /// anchor.
        /// </summary>
        public void AddLayer(string name, string anchorLayer, int shift, bool visible = true)
        {
            Layer layer = new Layer { Name = name, Visible = visible };
            int anchor = _layers.FindIndex(l => l.Name == anchorLayer);
            if (anchor < 0) _layers.Add(layer);
            else _layers.Insert(anchor + shift, layer);
        }

        public void ShowLayer(string name)
        {
            Layer layer = Find(name);
            if (layer != null) layer.Visible = true;
        }

        public void HideLayer(string name)
        {
            Layer layer = Find(name);
            if (layer != null) layer.Visible = false;
        }

        /// <summary>
        /// Objects may add and remove objects or layers while they draw: what is removed is not
        /// drawn, what is added is drawn from the next tick on.
        /// </summary>
        internal void Draw()
        {
            _provider.BeginDraw();
            foreach (Layer layer in _layers.ToArray())
            {
                foreach (TViewObject viewObject in layer.Objects.ToArray())
                {
                    if (layer.Visible && viewObject.Layer == layer) viewObject.Draw(_provider, this);
                }
            }
            _provider.FlushDrawing();
        }

        private Layer Find(string name)
        {
            return _layers.FirstOrDefault(l => l.Name == name);
        }

        private void AddObject(ViewObjectEventArgs e)
        {
            Layer layer = Find(e.LayerName);
            if (layer == null) return;
            layer.Objects.Add(e.ViewObject);
            e.ViewObject.Layer = layer;
            e.ViewObject.Init(_provider);
        }

        private void DelObject(ViewObjectEventArgs e)
        {
            Layer layer = Find(e.LayerName);
            if (layer == null || !layer.Objects.Remove(e.ViewObject)) return;
            if (e.ViewObject.Layer == layer) e.ViewObject.Layer = null;
        }
    }
}
