using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Base.Controller;
using Base.Controller.Events;

namespace Base
{
    /// <summary>
    /// Drawing back end of the view. InitVisualization hands it the controller, Run starts the
    /// game loop; the canvas is laid out for 1024 x 768 until the back end sets its own size.
    /// </summary>
    public abstract class TVisualizationProvider
    {
        protected TController _controller;
        private Timer _timer;
        private int _printX;
        private int _printY;

        public int CanvasWidth { get; protected set; } = 1024;
        public int CanvasHeight { get; protected set; } = 768;
        public int FontHeight { get; protected set; } = 12;

        public void InitVisualization(TController controller)
        {
            _controller = controller;
            InitVisualization2();
            _controller.AddEventHandler("CursorCoordinates", (o, e) => CursorCoordinates(o, e as PointEventArgs));
        }

        protected abstract void InitVisualization2();

        /// <summary>
        /// Turns the screen point in e into the canvas's client coordinates, in place.
        /// </summary>
        protected virtual void CursorCoordinates(object sender, PointEventArgs e)
        {
        }

        /// <summary>
        /// Sets up the program's modules, then ticks the controller every LoopInterval ms on a
        /// Windows Forms timer, with the keys and buttons that a message filter sees and the
        /// cursor's screen position. The back end's own Run shows its window after this.
        /// </summary>
        public virtual void Run()
        {
            _controller.LoadModules(Assembly.GetEntryAssembly());
            Application.AddMessageFilter(new TInputFilter(_controller));
            _timer = new Timer { Interval = TController.LoopInterval };
            _timer.Tick += (o, e) => _controller.Tick(DateTime.Now, Cursor.Position);
            _timer.Start();
        }

        public abstract void SetColor(int r, int g, int b, int a);

        public void SetColor(int r, int g, int b)
        {
            SetColor(r, g, b, 255);
        }

        public void SetColor(Color color)
        {
            SetColor(color.R, color.G, color.B, color.A);
        }

        public abstract void SetBackgroundColor(int r, int g, int b, int a);

        public abstract void Line(int x1, int y1, int x2, int y2);

        public abstract void Box(int x, int y, int width, int height);

        public abstract void Circle(int cx, int cy, int radius);

        public abstract bool LoadTexture(string textureName, string fileName);

        public abstract bool LoadTextureModify(string textureName, string fileName, TProgrammTexture prog, Color colorFrom, Color colorTo);

        public abstract void DrawTexture(int x, int y, string textureName, float scale = 1f);

        public abstract void DrawTexturePart(int x, int y, string textureName, int blockWidth, int blockHeight, int num);

        public abstract void DrawTextureMasked(int x, int y, string textureName, string textureMaskName);

        public abstract void LoadFont(string fontName, int fontHeight = 12);

        public abstract void LoadFontTexture(string textureName);

        public abstract int TextLength(string text);

        protected abstract void PrintOnly(int x, int y, string text);

        public void Print(int x, int y, string text)
        {
            PrintOnly(x, y, text);
            _printX = x + TextLength(text);
            _printY = y;
        }

        /// <summary>
        /// Prints where the last print ended.
        /// </summary>
        public void Print(string text)
        {
            Print(_printX, _printY, text);
        }

        public abstract void BeginDraw();

        public abstract void FlushDrawing();

        public abstract void Rotate(int angle);

        public abstract void RotateReset();
    }
}
