// Stand-in for Windows' WGL/GDI layer (Tao.Platform.Windows), doing the work with GLX and
// System.Drawing: font display lists are glBitmap glyphs; the "DC" is the current GLX drawable.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Tao.OpenGl;

namespace Tao.Platform.Windows
{
    public static class Wgl
    {
        public const int WGL_FONT_POLYGONS = 1;

        [DllImport("libGL.so.1")] private static extern IntPtr glXGetCurrentDrawable();

        /// <summary>The current GLX drawable stands for the device context.</summary>
        public static IntPtr wglGetCurrentDC() => glXGetCurrentDrawable();

        /// <summary>
        /// Fills metrics[i].gmfCellIncX with the advance of character first+i in em units (pixels
        /// divided by the font's pixel height). No outline geometry is compiled.
        /// </summary>
        public static bool wglUseFontOutlinesA(IntPtr hdc, int first, int count, int listBase, float deviation,
            float extrusion, int format, Gdi.GLYPHMETRICSFLOAT[] metrics)
        {
            Gdi.FontRecord record = Gdi.SelectedFont(hdc);
            if (record == null || metrics == null) return false;
            using (Font font = MakeFont(record))
            using (var bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
                for (int i = 0; i < count && i < metrics.Length; i++)
                    metrics[i].gmfCellIncX = Advance(g, font, Glyph(first + i)) / (float)record.Height;
            return true;
        }

        /// <summary>
        /// Compiles list listBase+i as a glBitmap of the byte first+i read as windows-1251, placed on
        /// a common baseline, moving the raster position by the glyph's advance.
        /// </summary>
        public static bool wglUseFontBitmapsA(IntPtr hdc, int first, int count, int listBase)
        {
            Gdi.FontRecord record = Gdi.SelectedFont(hdc);
            if (record == null) return false;
            int pad = record.Height, w = record.Height * 4, h = record.Height * 3;
            using (Font font = MakeFont(record))
            using (var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                FontFamily family = font.FontFamily;
                int baseline = pad + (int)Math.Round(font.Size * family.GetCellAscent(font.Style) / family.GetEmHeight(font.Style));
                var pixels = new int[w * h];
                Gl.glPushClientAttrib(Gl.GL_CLIENT_PIXEL_STORE_BIT);
                Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
                Gl.glPixelStorei(Gl.GL_UNPACK_ROW_LENGTH, 0);
                Gl.glPixelStorei(Gl.GL_UNPACK_LSB_FIRST, Gl.GL_FALSE);
                for (int i = 0; i < count; i++)
                {
                    string text = Glyph(first + i);
                    g.Clear(Color.Black);
                    g.DrawString(text, font, Brushes.White, pad, pad, Format);
                    BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                    bmp.UnlockBits(data);

                    int minX = w, maxX = -1, minY = h, maxY = -1;
                    for (int y = 0; y < h; y++)
                        for (int x = 0; x < w; x++)
                            if (Lit(pixels[y * w + x]))
                            {
                                minX = Math.Min(minX, x); maxX = Math.Max(maxX, x);
                                minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
                            }
                    int bw = Math.Max(0, maxX - minX + 1), bh = Math.Max(0, maxY - minY + 1), stride = (bw + 7) / 8;
                    var bits = new byte[Math.Max(1, stride * bh)];
                    for (int r = 0; r < bh; r++)          // glBitmap rows run bottom-up
                        for (int x = 0; x < bw; x++)
                            if (Lit(pixels[(maxY - r) * w + minX + x])) bits[r * stride + x / 8] |= (byte)(0x80 >> (x % 8));

                    Gl.glNewList(listBase + i, Gl.GL_COMPILE);
                    Gl.glBitmap(bw, bh, bw == 0 ? 0 : pad - minX, bh == 0 ? 0 : maxY + 1 - baseline, Advance(g, font, text), 0, bits);
                    Gl.glEndList();
                }
                Gl.glPopClientAttrib();
            }
            return true;
        }

        private static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);
        private static readonly StringFormat Format = MakeFormat();

        private static StringFormat MakeFormat()
        {
            var format = (StringFormat)StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return format;
        }

        private static bool Lit(int argb) => ((argb >> 8) & 0xFF) > 127;

        /// <summary>The character for one windows-1251 byte; control codes draw nothing.</summary>
        private static string Glyph(int code)
        {
            char c = Cp1251.GetChars(new[] { (byte)code })[0];
            return char.IsControl(c) ? "" : c.ToString();
        }

        /// <summary>Advance in whole pixels, as GDI reports for bitmap fonts.</summary>
        private static float Advance(Graphics g, Font font, string text) =>
            text.Length == 0 ? 0 : (float)Math.Round(g.MeasureString(text, font, PointF.Empty, Format).Width);

        private static Font MakeFont(Gdi.FontRecord record)
        {
            FontFamily family = FontFamily.Families.FirstOrDefault(f => string.Equals(f.Name, record.Name, StringComparison.OrdinalIgnoreCase))
                                ?? FontFamily.GenericMonospace;
            return new Font(family, record.Height, record.Weight >= 600 ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
        }
    }
}
