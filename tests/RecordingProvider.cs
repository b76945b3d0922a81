/*
 * Implements every TVisualizationProvider primitive either as a no-op or as a line of text
 * appended to Drawn, so a test can compare a frame with a list of strings. BeginDraw empties
 * Drawn, so after a Tick it holds only that frame's output. Colours are kept in fields rather than
 * recorded.
 */
using System.Collections.Generic;
using System.Drawing;
using Base;

namespace Tests
{
    /// <summary>
    /// Test double of the drawing back end: it records what a frame drew, in order.
    /// </summary>
    class RecordingProvider : TVisualizationProvider
    {
        public readonly List<string> Drawn = new List<string>();
        public Color Color;
        public Color Background;

        protected override void InitVisualization2() { }
        /// <summary>
        /// Channels are stored in ARGB order, so SetColor(1, 2, 3, 4) gives alpha 4 with red 1.
        /// </summary>
        public override void SetColor(int r, int g, int b, int a) { Color = Color.FromArgb(a, r, g, b); }
        public override void SetBackgroundColor(int r, int g, int b, int a) { Background = Color.FromArgb(a, r, g, b); }
        public override void Line(int x1, int y1, int x2, int y2) { Drawn.Add("line " + x1 + "," + y1 + " " + x2 + "," + y2); }
        public override void Box(int x, int y, int width, int height) { Drawn.Add("box " + x + "," + y + " " + width + "x" + height); }
        /// <summary>
        /// Only the centre is recorded; the radius does not appear in the string.
        /// </summary>
        public override void Circle(int cx, int cy, int radius) { Drawn.Add("circle " + cx + "," + cy); }
        /// <summary>
        /// Loads always report success without reading any file, so tests need no image resources.
        /// </summary>
        public override bool LoadTexture(string textureName, string fileName) { return true; }
        public override bool LoadTextureModify(string textureName, string fileName, TProgrammTexture prog, Color colorFrom, Color colorTo) { return true; }
        public override void DrawTexture(int x, int y, string textureName, float scale = 1f) { Drawn.Add("texture " + textureName); }
        public override void DrawTexturePart(int x, int y, string textureName, int blockWidth, int blockHeight, int num) { Drawn.Add("part " + num + " " + x + "," + y); }
        public override void DrawTextureMasked(int x, int y, string textureName, string textureMaskName) { }
        public override void LoadFont(string fontName, int fontHeight = 12) { }
        public override void LoadFontTexture(string textureName) { }
        /// <summary>
        /// Uses a fixed 8 pixels per character. As ViewTests checks, a print without a position
        /// after "abc" at x 10 starts at 10 + 3 × 8 = 34.
        /// </summary>
        public override int TextLength(string text) { return text.Length * 8; }
        protected override void PrintOnly(int x, int y, string text) { Drawn.Add("print " + x + "," + y + " " + text); }
        public override void BeginDraw() { Drawn.Clear(); }
        public override void FlushDrawing() { }
        public override void Rotate(int angle) { }
        public override void RotateReset() { }
    }
}
