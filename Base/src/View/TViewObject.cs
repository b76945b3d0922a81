using Base.Controller;

namespace Base.View
{
    /// <summary>
    /// Something the view draws: a position, a size and a shown flag. It is drawn only while it is
    /// shown and its layer is shown.
    /// </summary>
    public abstract class TViewObject
    {
        internal TView.Layer Layer;

        protected TViewObject(TController controller)
        {
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public bool CanDraw { get; private set; }

        /// <summary>
        /// False while the object is in no layer.
        /// </summary>
        public bool LayerVisible
        {
            get { return Layer != null && Layer.Visible; }
        }

        public void Show()
        {
            CanDraw = true;
        }

        public void Hide()
        {
            CanDraw = false;
        }

        /// <summary>
        /// z is taken for the callers' three-coordinate form; layers decide what is drawn on top.
        /// </summary>
        public void SetCoordinates(int x, int y, int z = 0)
        {
            X = x;
            Y = y;
        }

        public void SetSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Called when the object is added to a layer, before its first draw.
        /// </summary>
        public virtual void Init(TVisualizationProvider visualizationProvider)
        {
        }

        public virtual void ClearLinks()
        {
        }

        public void Draw(TVisualizationProvider visualizationProvider, TView view)
        {
            if (CanDraw) DrawObject(visualizationProvider, view);
        }

        protected abstract void DrawObject(TVisualizationProvider visualizationProvider, TView view);
    }
}
