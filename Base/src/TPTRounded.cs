using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// Rounds the image: pixels outside the circle inscribed in it become transparent (black where
    /// the image has no alpha). The colours are not used.
    /// </summary>
    public class TPTRounded : TProgrammTexture
    {
        public override void Modify(IntPtr data, int width, int height, int bpp, Color colorFrom, Color colorTo)
        {
            int bytes = bpp / 8;
            double cx = (width - 1) / 2.0;
            double cy = (height - 1) / 2.0;
            double r = Math.Min(width, height) / 2.0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    double dx = x - cx;
                    double dy = y - cy;
                    if (dx * dx + dy * dy <= r * r) continue;
                    int offset = (y * width + x) * bytes;
                    if (bytes == 4) Marshal.WriteByte(data, offset + 3, 0);
                    else for (int b = 0; b < bytes; b++) Marshal.WriteByte(data, offset + b, 0);
                }
            }
        }
    }
}
