/*
 * Moves one particle in a straight line and fades it out. Each GetCoordinates call counts its
 * lifetime down, recomputes the alpha that GetColor applies, then advances the position. The draw
 * loop should call GetCoordinates once per frame and drop the particle when DeleteMe turns true.
 */
using System;
using System.Drawing;

namespace VisualizationDebug.WalkThrough
{
    class WTParticleViewData
    {
        public bool DeleteMe { get; private set; }
        private int TTLFull;
        private Color Color;
        private int Alpha;

        private double _startPointX = 0.0;
        private double _startPointY = 0.0;
        private int _speed = 0;
        private double _angle = 0.0;

        private int TTLCur = 0;

        public WTParticleViewData(int x, int y, int speed, float angle, int ttl, Color color)
        {
            _startPointX = x;
            _startPointY = y;
            _speed = speed;
            _angle = angle;
            TTLFull = ttl;
            TTLCur = ttl;
            Color = color;
            DeleteMe = false;
            Alpha = 255;
        }

        private void TTLCalculate()
        {
            TTLCur--;
            if (TTLCur < 0)
            {
                DeleteMe = true;
                TTLCur = 0;
            }
            // Alpha is scaled as if 100 ticks were a full life: TTLCur 50 gives 50*255/100 = 127.
            // Lifetimes above 100 clamp to opaque.
            Alpha = TTLCur * 255 / 100;
            if (Alpha > 255) Alpha = 255;
        }

        public Point GetCoordinates()
        {
            TTLCalculate();
            // X uses sine and Y uses cosine, so angle 0 moves along +Y. Position stays in doubles
            // and is only truncated for the returned Point, so fractional steps add up.
            _startPointX += _speed * Math.Sin(_angle) / 30.0;
            _startPointY += _speed*Math.Cos(_angle) / 30.0;
            int x = (int)_startPointX;
            int y = (int)_startPointY;

            return new Point(x,y);
        }

        public Color GetColor()
        {
            return Color.FromArgb(Alpha, Color);
        }
    }
}
