/*
 * Draws one named texture at a fixed pixel offset from the canvas centre. Init(dx, dy, name) sets
 * the offset and texture, and Init(provider) takes the centre as half the canvas width and height.
 * DrawObject draws at centre plus offset; until Init(provider) runs, cx and cy stay 0. ClearLinks
 * empties the name and zeroes the offset.
 */
using Base;
using Base.Controller;
using Base.View;

namespace VisualizationDebug.WalkThrough
{
    /// <summary>
    /// визуальное отображение спрайтов
    /// </summary>
    internal class WTStaticTexture : TViewObject
    {
        private string _textureName;
        private int _dx, _dy;

        private int cx;
        private int cy;


        // конструктор
        public WTStaticTexture(TController controller)
            : base(controller)
        {
            _textureName = "";
        }

        public void Init(int dx, int dy, string textureName)
        {
            _textureName = textureName;
            _dx = dx;
            _dy = dy;
        }

        /// <summary>
        /// перед сборкой мусора
        /// </summary>
        override public void ClearLinks()
        {
            _textureName = "";
            _dx = 0;
            _dy = 0;
        }

        override public void Init(TVisualizationProvider visualizationProvider)
        {
            // Integer division drops the remainder: an 801 by 600 canvas gives a centre of (400,
            // 300), so dx = -50 draws at x = 350.
            cx = visualizationProvider.CanvasWidth / 2;
            cy = visualizationProvider.CanvasHeight / 2;
        }

        // рисование объекта
        protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
        {
            visualizationProvider.DrawTexture(cx + _dx, cy + _dy, _textureName, 1f);
        }
    }
}
