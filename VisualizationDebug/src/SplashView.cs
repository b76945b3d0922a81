/*
 * Shows a startup splash built from the dark pixels of a logo image until a key is pressed or
 * 50000 frames have been drawn. Each pixel whose red channel is below 155 becomes a cell on a
 * 10-pixel grid. Each cell gets a start delay that grows to the right and downward, with some
 * random jitter. Every frame, a sweep value advances by 7. Cells whose delay has been passed fade
 * in over a dark silhouette. When the splash ends, it pops the keyboard handler layer it pushed
 * and raises SplashEnded once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.View;

namespace VisualizationDebug
{
    class SplashView:TViewObject
    {
        TController _controller;

        /// <summary>
        /// Pixel positions of the logo's dark pixels, parallel by index to startDelays.
        /// </summary>
        private List<Point> imageOriginal = new List<Point>();
        /// <summary>
        /// Delay per cell is x*10 + y*30 plus a jitter of -20..49. For example, pixel (10,5) gets
        /// 250 plus jitter, so with the sweep growing 7 per frame it lights up after roughly 36
        /// frames.
        /// </summary>
        private List<int> startDelays = new List<int>(); 

        private int imgH;
        private int imgW;

        private int _counter = 0;
        private int _sweep = 0;
        /// <summary>
        /// Once false it stays false, even if Init runs again, so the splash ends only once.
        /// </summary>
        private bool _runned = true;

        public SplashView(TController controler)
            : base(controler)
        {
            _controller = controler;
            // A new handler layer is pushed so that the splash's key handler can be removed by the
            // pop when the splash ends.
            _controller.PushEventHandlers("Keyboard");
            _controller.AddEventHandler("Keyboard", keyboard);
            Random rnd = new Random();

            var bmp = new Bitmap("Resources/logo.png");
            imgH = bmp.Height;
            imgW = bmp.Width;
            for (int x = 0; x < imgW; x++)
            {
                for (int y = 0; y < imgH; y++)
                {
                    if (bmp.GetPixel(x, y).R < 155)
                    {
                        imageOriginal.Add(new Point(x, y));
                        startDelays.Add((x * 10) + (y * 30) + (rnd.Next(70) - 20));
                    }
                }
            }
            bmp.Dispose();
        }

        /// <summary>
        /// Restarts the animation timing but does not revive a splash that has already ended.
        /// </summary>
        public  override void Init(TVisualizationProvider visualizationProvider)
        {
            _counter = 0;
            _sweep = 0;
        }

        private void keyboard(object sender,EventArgs e)
        {
            // Pushes the counter past the 50000 limit so that the next DrawObject ends the splash.
            _counter = 100000;
        }

       
        protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
        {
            if (!_runned) return;
            _counter++;
            if (_counter > 50000)
            {
                _runned = false;
                _controller.PopEventHandlers("Keyboard");
                _controller.StartEvent("SplashEnded", this, EventArgs.Empty);
                return;
            }
            visualizationProvider.SetColor(Color.Silver);
            visualizationProvider.SetBackgroundColor(0, 0, 0, 255);
            visualizationProvider.Print(200, 700, "Нажмите кнопку Any Key или подождите 1000 секунд");
            int cell = 10;
            // Draws every cell dark first as a silhouette, with 8-pixel boxes leaving a 2-pixel
            // gap. The animated cells are then painted over it.
            visualizationProvider.SetColor(20, 20, 20, 255);
            foreach (var point in imageOriginal)
            {
                visualizationProvider.Box(50 + (point.X * cell), 300 + (point.Y * cell), cell - 2, cell - 2);
            }
            visualizationProvider.SetColor(200, 200, 200, 255);
            _sweep += 7;

            int i = -1;
            foreach (var delay in startDelays)
            {
                i++;
                // Within 600 of its start a cell fades from black to white (age 300 gives grey 127),
                // stays white, then turns red after 2000.
                int age = _sweep - delay;
                if (age < 1) continue;
                if (age > 2000)
                {
                    visualizationProvider.SetColor(255, 0, 0, 255);
                }
                else if (age > 600)
                {
                    visualizationProvider.SetColor(255, 255, 255, 255);
                }
                else
                {
                    int grey = 255 * age / 600;
                    visualizationProvider.SetColor(grey, grey, grey, 255);
                }

                // The delay list was filled in step with imageOriginal, so the same index picks
                // the pixel's position.
                var point = imageOriginal[i];
                visualizationProvider.Box(50 + (point.X * cell), 300 + (point.Y * cell), cell - 2, cell - 2);
            }
        }
    }
}
