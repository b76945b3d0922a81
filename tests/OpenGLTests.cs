using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.View;
using Tao.OpenGl;
using VisualizationOpenGL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The OpenGL back end set up as the game sets it up, once (freeglut's glutInit may run only
    /// once in a process), on a thread of its own where its window lives and its GL context is current.
    /// </summary>
    public class OpenGLFixture : IDisposable
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        internal TController Controller;
        internal VisualizationOpenGL.VisualizationOpenGL Provider;
        internal FormOpenGL Form;

        public OpenGLFixture()
        {
            var thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Run(() =>
            {
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                Controller = new TController();
                Provider = new VisualizationOpenGL.VisualizationOpenGL();
                new TView(Controller, Provider).CreateBaseLayers();
                Provider.InitVisualization(Controller);
                // Run() would block in ShowDialog; the window is shown as it shows it.
                Form = (FormOpenGL)typeof(VisualizationOpenGL.VisualizationOpenGL).GetField("_formOpenGl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Provider);
                Form.Show();
                Pump();
            });
        }

        public static void Pump()
        {
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null) error.Throw();
        }

        public void Dispose()
        {
            Run(() => Form.Dispose());
            work.CompleteAdding();
        }
    }

    public class OpenGLTests : IClassFixture<OpenGLFixture>
    {
        class Scene : TViewObject
        {
            readonly Action<TVisualizationProvider> drawing;
            public Scene(TController controller, Action<TVisualizationProvider> drawing) : base(controller) { this.drawing = drawing; Show(); }
            protected override void DrawObject(TVisualizationProvider provider, TView view) { drawing(provider); }
        }

        static readonly Color Background = Color.FromArgb(20, 40, 60);
        readonly OpenGLFixture gl;
        int width;
        byte[] frame;

        public OpenGLTests(OpenGLFixture gl)
        {
            this.gl = gl;
        }

        /// <summary>
        /// Draws two frames through the engine (the background set while drawing clears the next
        /// one) and reads the second from the back buffer before a repaint swaps it.
        /// </summary>
        void DrawFrame(Action<TVisualizationProvider> drawing)
        {
            var scene = new Scene(gl.Controller, p => { p.SetBackgroundColor(Background.R, Background.G, Background.B, 255); drawing(p); });
            gl.Controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj(TViewLayersNames.Game, scene));
            gl.Controller.Tick(DateTime.Now, Point.Empty);
            gl.Controller.Tick(DateTime.Now, Point.Empty);
            gl.Controller.StartEvent("ViewDelObject", this, ViewObjectEventArgs.vObj(TViewLayersNames.Game, scene));
            width = gl.Form.oglView.Width;
            frame = new byte[width * gl.Form.oglView.Height * 4];
            Gl.glReadBuffer(Gl.GL_BACK);
            Gl.glReadPixels(0, 0, width, gl.Form.oglView.Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, frame);
        }

        /// <summary>
        /// The canvas pixel (x, y), y down; GL counts rows up from the bottom of the canvas.
        /// </summary>
        Color At(int x, int y)
        {
            int i = ((gl.Provider.CanvasHeight - 1 - y) * width + x) * 4;
            return Color.FromArgb(frame[i], frame[i + 1], frame[i + 2]);
        }

        bool Near(int x, int y, Color color)
        {
            return Enumerable.Range(-1, 3).Any(dx => Enumerable.Range(-1, 3).Any(dy => At(x + dx, y + dy).ToArgb() == color.ToArgb()));
        }

        /// <summary>
        /// Pixels of the colour in the line of text printed at y, as one string per row.
        /// </summary>
        string[] Text(int y, Color color)
        {
            return Enumerable.Range(y, 24).Select(row => new string(Enumerable.Range(0, 600).Select(x => At(x, row) == color ? '#' : '.').ToArray())).ToArray();
        }

        [Fact]
        public void TheEngineDrawsAFrameOfLinesBoxesCirclesAndText()
        {
            Color magenta = Color.FromArgb(255, 0, 255);
            gl.Run(() =>
            {
                DrawFrame(p =>
                {
                    p.SetColor(255, 0, 0);
                    p.Line(100, 600, 300, 600);
                    p.SetColor(Color.Lime);
                    p.Box(400, 550, 100, 100);
                    p.SetColor(Color.Yellow);
                    p.Circle(700, 600, 40);
                    p.SetColor(magenta);
                    p.Print(100, 300, "Hello!");
                    p.Print(100, 350, "Привет");
                    p.Print(100, 400, "??????");
                });
                Assert.Equal(Background, At(900, 700));
                Assert.True(Near(200, 600, Color.Red));
                Assert.True(Near(400, 600, Color.Lime) && Near(450, 650, Color.Lime));
                Assert.Equal(Background, At(450, 600));
                Assert.True(Near(740, 600, Color.Yellow) && Near(700, 640, Color.Yellow) && Near(660, 600, Color.Yellow));
                Assert.Equal(Background, At(700, 600));

                int length = gl.Provider.TextLength("Hello!");
                Assert.Equal(length, gl.Provider.TextLength("Привет"));
                Assert.InRange(gl.Provider.TextLength("Hi"), 1, length - 1);
                foreach (int y in new[] { 300, 350 })
                {
                    string[] rows = Text(y, magenta);
                    int[] lit = rows.SelectMany(r => Enumerable.Range(0, r.Length).Where(x => r[x] == '#')).ToArray();
                    Assert.InRange(lit.Min(), 100, 110);
                    Assert.InRange(lit.Max(), 100 + length * 3 / 4, 100 + length);
                }
                Assert.NotEqual(Text(400, magenta), Text(350, magenta));
            });
        }

        [Fact]
        public void ALoadedTextureIsDrawnInItsOwnColours()
        {
            gl.Run(() =>
            {
                var stacks = new int[4];
                DrawFrame(p =>
                {
                    p.SetColor(255, 0, 0);
                    p.DrawTexture(500, 400, "WTUPG1");
                    // Blending and texturing end with the draw: the circle after it is plain yellow.
                    p.SetColor(Color.Yellow);
                    p.Circle(700, 600, 40);
                    gl.Provider.DrawCursor(300, 200);
                    // A frame past the end of the 4 x 4 tile sheet draws nothing and leaves GL's
                    // stacks as they were.
                    Gl.glGetIntegerv(Gl.GL_ATTRIB_STACK_DEPTH, out stacks[0]);
                    Gl.glGetIntegerv(Gl.GL_MODELVIEW_STACK_DEPTH, out stacks[1]);
                    p.DrawTexturePart(100, 100, "WTTexture", 16, 16, 16);
                    Gl.glGetIntegerv(Gl.GL_ATTRIB_STACK_DEPTH, out stacks[2]);
                    Gl.glGetIntegerv(Gl.GL_MODELVIEW_STACK_DEPTH, out stacks[3]);
                });
                Assert.Equal(Color.FromArgb(70, 130, 180), At(500, 400));
                Assert.Equal(Color.FromArgb(70, 130, 180), At(485, 415));
                Assert.Equal(Background, At(520, 400));
                Assert.True(Near(740, 600, Color.Yellow));
                Assert.Equal(Color.White.ToArgb(), At(300, 200).ToArgb());
                Assert.Equal(Background, At(100, 100));
                Assert.Equal(stacks[0], stacks[2]);
                Assert.Equal(stacks[1], stacks[3]);

                // The masked draw covers the 1024 x 768 picture, textured, not a 768 x 1024 one.
                DrawFrame(p =>
                {
                    p.SetColor(0, 0, 0);
                    p.DrawTextureMasked(0, 0, "WTBGMain", "WTBGMain");
                });
                Assert.NotEqual(Color.Black.ToArgb(), At(100, 100).ToArgb());
                Assert.NotEqual(Background, At(100, 100));
                Assert.Equal(At(100, 100), At(1000, 700));
            });
        }

        [Fact]
        public void TheOpenGLProgramsWindowOpensWithItsViewFillingIt()
        {
            gl.Run(() =>
            {
                using (var form = new FormOpenGL())
                {
                    form.Show();
                    OpenGLFixture.Pump();
                    form.ClientSize = new Size(800, 600);
                    OpenGLFixture.Pump();
                    Assert.True(form.Visible);
                    Assert.Equal(new Rectangle(0, 0, 800, 600), form.oglView.Bounds);
                }
                // The game lays its canvas over the whole form, so the client area is that canvas.
                Assert.Equal(new Size(1024, 768), gl.Form.ClientSize);
            });
        }
    }
}
