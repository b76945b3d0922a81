/*
 * Draws the program's 2D graphics through OpenGL in a WinForms window, using DevIL to load images
 * and GDI/WGL to build a bitmap font. InitVisualization2 must run first: it creates the GL
 * context, sets up a pixel-space orthographic projection, builds the font display lists and loads
 * every named texture into the _textures dictionary. Each frame then runs BeginDraw, then the
 * drawing calls (lines, circles, textures, text), then FlushDrawing. The drawing calls share the
 * GL state left by one another, the rotation in _angle and the texture table. Window events are
 * forwarded to the controller as named events ("CursorDelta", "ExitProgramm"), and the
 * controller's "setHeader" and "NextEncoding" events are handled here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Base;
using Base.Controller.Events;
using Tao.DevIl;
using Tao.FreeGlut;
using Tao.OpenGl;
using Tao.Platform.Windows;

namespace VisualizationOpenGL
{
    /// <summary>
    /// Pixel coordinates have their origin at the top-left of the window and y grows downward,
    /// because ResizeGlScene sets up the projection that way. Texture names are plain string keys,
    /// and the first load under a name wins.
    /// </summary>
    class VisualizationOpenGL : TVisualizationProvider
    {
        /// <summary>
        /// Texture key that BuildFont2 looks up for a 16x16 glyph atlas.
        /// </summary>
        public const string TextureFont = "Font";

        private FormOpenGL _formOpenGl;
        /// <summary>
        /// The current drawing color as 0–1 floats, kept in step with glColor4f by SetColor.
        /// </summary>
        private float colorR = 0.0f;
        private float colorG = 0.0f;
        private float colorB = 0.0f;
        private float colorA = 0.0f;

        /// <summary>
        /// The clear color, stored by SetBackgroundColor and only applied to GL in BeginDraw.
        /// </summary>
        private float backgroundColorR = 0.0f;
        private float backgroundColorG = 0.0f;
        private float backgroundColorB = 0.0f;
        private float backgroundColorA = 0.0f;
        /// <summary>
        /// Vertex count for Circle; 36 gives 10-degree steps.
        /// </summary>
        private int num_segments = 36;	
		 
        /// <summary>
        /// Starts at the first system encoding; getNextEnc advances it in the order of
        /// Encoding.GetEncodings.
        /// </summary>
        EncodingInfo _encoding = Encoding.GetEncodings()[0];
        /// <summary>
        /// Accumulated rotation in degrees, changed by Rotate and RotateReset. DrawTexture and
        /// DrawTexturePart spin each sprite by this amount about the sprite's own center.
        /// </summary>
        private int _angle = 0;
        /// <summary>
        /// Per-texture record: the source image size in pixels, the GL texture name and a blend
        /// source factor.
        /// </summary>
        private struct TexStruct
        {
            public int Width;
            public int Height;
            /// <summary>
            /// GL texture name returned by glGenTextures; it stays 0 if the image's bit depth was
            /// neither 24 nor 32.
            /// </summary>
            public uint Num;
            /// <summary>
            /// Source blend factor that DrawTexturePart pairs with GL_ONE. The load methods always
            /// set it to GL_SRC_ALPHA, because canBlend is fixed to true.
            /// </summary>
            public int BlendParam;
            public int refs;
        }

        /// <summary>
        /// First of the 256 consecutive display lists for the font; it holds -1 until BuildFont or
        /// BuildFont2 runs.
        /// </summary>
        private int _fontBasePtr = -1;
        /// <summary>
        /// Position just past the last printed text, set by PrintOnly.
        /// </summary>
        private int _textCursorX = 0;
        private int _textCursorY = 0;
        /// <summary>
        /// Per-character advance data filled by wglUseFontOutlinesA and indexed by the single-byte
        /// character code. TextLength relies on it.
        /// </summary>
        private Gdi.GLYPHMETRICSFLOAT[] glyphMetrics = new Gdi.GLYPHMETRICSFLOAT[256];
        private readonly Dictionary<string, TexStruct> _textures = new Dictionary<string, TexStruct>();

        /// <summary>
        /// The order of steps matters. InitializeContexts must create and make current the GL
        /// context before any Gl, Glut or Wgl call, and BuildFont reads the current DC. Texture
        /// loads also need that context.
        /// </summary>
        protected override void InitVisualization2()
        {
            _formOpenGl = new FormOpenGL();
            _formOpenGl.Size = new Size(CanvasWidth, CanvasHeight);
            _formOpenGl.KeyPreview = true;

            _formOpenGl.oglView.AccumBits = 0;
            _formOpenGl.oglView.AutoCheckErrors = false;
            _formOpenGl.oglView.AutoFinish = false;
            _formOpenGl.oglView.AutoMakeCurrent = true;
            _formOpenGl.oglView.AutoSwapBuffers = true;
            _formOpenGl.oglView.BackColor = Color.Black;
            _formOpenGl.oglView.ColorBits = 32;
            _formOpenGl.oglView.DepthBits = 16;
            _formOpenGl.oglView.Location = new Point(0, 0);
            _formOpenGl.oglView.Name = "oglView";
            _formOpenGl.oglView.StencilBits = 0;
            _formOpenGl.oglView.TabIndex = 0;
            // Creates the rendering context; every later Gl call in this method depends on it.
            _formOpenGl.oglView.InitializeContexts();

            _formOpenGl.Text = "Walk Through";
            _formOpenGl.MouseWheel += mouseWheel;

            _formOpenGl.Focus();
            _formOpenGl.BringToFront();

            // Closing the window raises "ExitProgramm" on the controller.
            _formOpenGl.FormClosed +=formClosed;
            
            Il.ilInit();
            // Makes DevIL apply a fixed image origin, so every loaded image has the same row order
            // whatever its file format.
            Il.ilEnable(Il.IL_ORIGIN_SET);
            Glut.glutInit();
            Glut.glutInitDisplayMode(Glut.GLUT_DOUBLE | Glut.GLUT_DEPTH | Glut.GLUT_RGB);

            Gl.glClearDepth(1.0f);
            // With depth testing off, overlap is decided only by draw order: later calls paint
            // over earlier ones.
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glDepthFunc(Gl.GL_LESS);
            Gl.glEnable(Gl.GL_ALPHA_TEST);

            // Sets the viewport and projection to the form's current size and writes that size
            // back to CanvasWidth/CanvasHeight.
            ResizeGlScene(_formOpenGl.Width, _formOpenGl.Height);

            // The font must be built here, while the GL context's DC is current.
            LoadFont("Consolas", 16);

            _controller.AddEventHandler("setHeader", (sender, args) => SetHeader(sender, args as MessageEventArgs));
            _controller.AddEventHandler("NextEncoding",nextEncoding);

            LoadTexture("WTTexture", "Resources/defanceLabirinth.jpg");
            LoadTexture("WTUpgradesHUD", "Resources/upgradesHud.jpg");

            LoadTexture("WTRockets", "Resources/rockets.jpg");
            LoadTexture("WTRocketsPlayer", "Resources/rockets_player.png");
            LoadTexture("WTRocketsEnemy", "Resources/rockets_enemy.png");
            LoadTexture("WTRocketsEnemy2", "Resources/rockets_enemy2.png");
            LoadTexture("WTRocketsEnemy3", "Resources/rockets_enemy3.png");
            LoadTexture("WTRocketsTurrel", "Resources/rockets_turrel.png");

            LoadTexture("WTBGMain", "Resources/bgmain.jpg");
            LoadTexture("WTBGVictory", "Resources/bgvictory.jpg");
            LoadTexture("WTBGPause", "Resources/bgpause.jpg");
            LoadTexture("WTBGRound", "Resources/round.png");
            
            LoadTexture("WTUPG1", "Resources/u/01.png");
            LoadTexture("WTUPG2", "Resources/u/02.png");
            LoadTexture("WTUPG3", "Resources/u/03.png");
            LoadTexture("WTUPG4", "Resources/u/04.png");
            LoadTexture("WTUPG5", "Resources/u/05.png");
            LoadTexture("WTUPG6", "Resources/u/06.png");
            LoadTexture("WTUPG7", "Resources/u/07.png");
            LoadTexture("WTUPG8", "Resources/u/08.png");
            LoadTexture("WTUPG9", "Resources/u/09.png");
            LoadTexture("WTUPG10", "Resources/u/10.png");
            LoadTexture("WTUPG11", "Resources/u/11.png");
            LoadTexture("WTUPG12", "Resources/u/12.png");
            LoadTexture("WTUPG13", "Resources/u/13.png");
            LoadTexture("WTUPG14", "Resources/u/14.png");
            LoadTexture("WTUPG15", "Resources/u/15.png");
            LoadTexture("WTUPG16", "Resources/u/16.png");
            LoadTexture("WTUPG17", "Resources/u/17.png");
            LoadTexture("WTUPGdisabled", "Resources/u/disabled.png");
            LoadTexture("WTUPGnone", "Resources/u/none.png");

            LoadTexture("WTExplode1", "Resources/explode1.png");
            LoadTexture("WTExplode2", "Resources/explode2.png");
            LoadTexture("WTExplode3", "Resources/explode3.png");
            LoadTexture("WTExplode4", "Resources/explode4.png");
            LoadTexture("WTExplode5", "Resources/explode5.png");
            LoadTexture("WTExplode6", "Resources/explode6.png");
            
            LoadTexture("WTFire1", "Resources/f/r_flame1.jpg");
            LoadTexture("WTFire2", "Resources/f/r_flame2.jpg");
            LoadTexture("WTFire3", "Resources/f/r_flame3.jpg");
            LoadTexture("WTFire4", "Resources/f/r_flame4.jpg");
            LoadTexture("WTFire5", "Resources/f/r_flame5.jpg");
            LoadTexture("WTFire6", "Resources/f/r_flame6.jpg");
            LoadTexture("WTFire7", "Resources/f/r_flame7.jpg");
            LoadTexture("WTFire8", "Resources/f/r_flame8.jpg");
            LoadTexture("WTRadar", "Resources/radar.png");
            
            LoadTexture("WTCursor", "Resources/cursor.png");

            // Loads the image through the TPTRounded pixel program before upload, with empty
            // from/to colors.
            LoadTextureModify("clear","Resources/clear256x256.tga",new TPTRounded(),Color.Empty,Color.Empty);
        }

        /// <summary>
        /// The "NextEncoding" handler: it ignores its arguments and cycles _encoding.
        /// </summary>
        private void nextEncoding(object sender, EventArgs e)
        {

            getNextEnc();
        }

        private void formClosed(object sender, FormClosedEventArgs e)
        {
            _controller.StartEvent("ExitProgramm", this, EventArgs.Empty);
        }

        /// <summary>
        /// Forwards the raw wheel delta, which WinForms reports as ±120 per notch, as an integer
        /// event.
        /// </summary>
        private void mouseWheel(object sender, MouseEventArgs e)
        {
            _controller.StartEvent("CursorDelta",this,IntegerEventArgs.Send(e.Delta));
        }

        /// <summary>
        /// Rewrites the event's point in place, converting it from screen coordinates to the form's
        /// client coordinates.
        /// </summary>
        protected override void CursorCoordinates(object sender, PointEventArgs e)
        {
            Point p = _formOpenGl.PointToClient(e.Pt);
            e.SetCoord(p);
        }
        /// <summary>
        /// gluOrtho2D(0, width, height, 0) maps pixel (0,0) to the top-left corner and flips y to
        /// grow downward, so drawing coordinates match WinForms. With an 800x600 form, (800,600) is
        /// the bottom-right corner.
        /// </summary>
        private void ResizeGlScene(int width, int height)
        {
            Gl.glViewport(0, 0, width, height);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            Glu.gluOrtho2D(0, width, height, 0);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            CanvasHeight = height;
            CanvasWidth = width;
        }

        /// <summary>
        /// The "setHeader" handler. A null argument, which is what the event's args become when
        /// they are not MessageEventArgs, leaves the title unchanged.
        /// </summary>
        private void SetHeader(object sender, MessageEventArgs e)
        {

            if (e != null)
            {
                _formOpenGl.Text = e.Message;
            }
        }

        /// <summary>
        /// Maps 0–255 channels to 0–1 floats (128 becomes about 0.502) and applies them to GL at
        /// once. Textures use GL_REPLACE, so this color tints only untextured lines, circles and
        /// text.
        /// </summary>
        public override void SetColor(int r, int g, int b, int a)
        {
            colorR = r / 255.0f;
            colorG = g / 255.0f;
            colorB = b / 255.0f;
            colorA = a / 255.0f;
            Gl.glColor4f(colorR, colorG, colorB, colorA);				
        }

        /// <summary>
        /// Only stores the color; it takes effect at the next BeginDraw clear.
        /// </summary>
        public override void SetBackgroundColor(int r, int g, int b, int a)
        {
            backgroundColorR = r / 255.0f;
            backgroundColorG = g / 255.0f;
            backgroundColorB = b / 255.0f;
            backgroundColorA = a / 255.0f;
        }

        /// <summary>
        /// Turns off texturing and blending so the segment is drawn in the flat current color.
        /// These states are left changed for later calls.
        /// </summary>
        public override void Line(int x1, int y1, int x2, int y2)
        {
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glEnable(Gl.GL_LINE_SMOOTH);
            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glBegin(Gl.GL_LINES);
            Gl.glVertex2f(x1, y1);
            Gl.glVertex2f(x2, y2);
            Gl.glEnd();
        }

        /// <summary>
        /// Draws the four edges in order top, right, bottom, left, starting from the (x, y) corner.
        /// </summary>
        public override void Box(int x, int y, int width, int height)
        {
            Line(x, y, x + width, y);
            Line(x + width, y, x + width, y + height);
            Line(x + width, y + height, x, y + height);
            Line(x, y + height, x, y);
        }

        /// <summary>
        /// Approximates the circle with num_segments vertices by incremental rotation, with no
        /// per-vertex sin/cos. Each step moves (x, y) along its tangent by tan(step) and then
        /// scales it by cos(step), which rotates it by one step and keeps the radius. With 36
        /// segments: tan(10°)≈0.1763 and cos(10°)≈0.9848, so (r, 0) becomes (0.9848r, 0.1736r),
        /// which equals r·(cos10°, sin10°). The first vertex is (cx + radius, cy).
        /// </summary>
        public override void Circle(int cx, int cy, int radius)
        {
            double angle = 2.0f * Math.PI / num_segments;
            double s = Math.Tan(angle);
            double c = Math.Cos(angle);

            double x = radius;
            double y = 0.0f;

            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glBegin(Gl.GL_LINE_LOOP);
            for (int i = 0; i < num_segments; i++)
            {
                Gl.glVertex2d(x + cx, y + cy);
                double tx = -y;
                double ty = x;
                x += tx * s;
                y += ty * s;
                x *= c;
                y *= c;
            }
            Gl.glEnd();
        }

        /// <summary>
        /// ShowDialog blocks until the window closes, so Run returns only after the form is closed
        /// and "ExitProgramm" has been raised.
        /// </summary>
        public override void Run()
        {
            base.Run();
            _formOpenGl.BringToFront();
            _formOpenGl.Focus();
            _formOpenGl.ShowDialog();
        }

        /// <summary>
        /// Works like LoadTexture, but the pixel program can rewrite the decoded pixels in DevIL's
        /// buffer before they are uploaded. A name that is already loaded returns false and loads
        /// nothing.
        /// </summary>
        public override bool LoadTextureModify(string textureName, string fileName, TProgrammTexture prog, Color colorFrom,
            Color colorTo)
        {
            if (_textures.ContainsKey(textureName)) return false;
            bool canBlend = true;
            int ilImageId = 0;
            bool success = false;
            Il.ilGenImages(1, out ilImageId);
            Il.ilBindImage(ilImageId);
            if (Il.ilLoadImage(fileName))
            {
                // Sets the image's alpha to 255 before the size and bit depth are read and the
                // pixels are handed to the program.
                Il.ilSetAlpha(255);
                int width = Il.ilGetInteger(Il.IL_IMAGE_WIDTH);
                int height = Il.ilGetInteger(Il.IL_IMAGE_HEIGHT);
                int bpp = Il.ilGetInteger(Il.IL_IMAGE_BITS_PER_PIXEL);
                if (prog != null)
                {
                    IntPtr data = Il.ilGetData();
                    // prog edits the raw pixel buffer in place; the later ilGetData upload sends
                    // those edited bytes.
                    prog.Modify(data, width, height, bpp, colorFrom, colorTo);
                }

                TexStruct texStruct = new TexStruct();
                // Only 24-bit and 32-bit images are uploaded. Any other depth still gets an entry
                // and returns true, with Num left at 0.
                switch (bpp)
                {
                    case 24:
                        texStruct.Num = MakeGlTexture(Gl.GL_RGB, Il.ilGetData(), width, height);
                        break;
                    case 32:
                        texStruct.Num = MakeGlTexture(Gl.GL_RGBA, Il.ilGetData(), width, height);
                        break;
                }
                texStruct.Height = height;
                texStruct.Width = width;
                texStruct.BlendParam = canBlend ? Gl.GL_SRC_ALPHA : Gl.GL_ONE;
                texStruct.refs = 1;
                _textures.Add(textureName, texStruct);
                success = true;
            }
            // Deletes DevIL's copy whether or not loading succeeded; glTexImage2D has already
            // copied the pixels into GL.
            Il.ilDeleteImages(1, ref ilImageId);
            return success;
        }


        /// <summary>
        /// Decodes the file with DevIL, uploads it as an RGB or RGBA texture and records it under
        /// textureName. It returns false if the name already exists or the file fails to load.
        /// </summary>
        public override bool LoadTexture(string textureName, string fileName)
        {

            if (_textures.ContainsKey(textureName)) return false;

            bool canBlend = true;
            int ilImageId = 0;
            bool success = false;
            Il.ilGenImages(1, out ilImageId);
            Il.ilBindImage(ilImageId);
            if (Il.ilLoadImage(fileName))
            {
                int width = Il.ilGetInteger(Il.IL_IMAGE_WIDTH);
                int height = Il.ilGetInteger(Il.IL_IMAGE_HEIGHT);
                int bpp = Il.ilGetInteger(Il.IL_IMAGE_BITS_PER_PIXEL);
                TexStruct texStruct = new TexStruct();
                switch (bpp)
                {
                    case 24:
                        texStruct.Num = MakeGlTexture(Gl.GL_RGB, Il.ilGetData(), width, height);
                        break;
                    case 32:
                        texStruct.Num = MakeGlTexture(Gl.GL_RGBA, Il.ilGetData(), width, height);
                        break;
                }
                texStruct.Height = height;
                texStruct.Width = width;
                texStruct.BlendParam = canBlend ? Gl.GL_SRC_ALPHA : Gl.GL_ONE;
                texStruct.refs = 1;
                _textures.Add(textureName, texStruct);
                success = true;
            }
            Il.ilDeleteImages(1, ref ilImageId);
            return success;
        }

        /// <summary>
        /// Draws the whole texture centered on (x, y), scaled and rotated by _angle degrees about
        /// that center. Half sizes use integer division: a 64x32 texture at scale 0.5 spans -16..16
        /// by -8..8. An unknown name draws nothing. glLoadIdentity first drops any modelview
        /// transform left by earlier calls.
        /// </summary>
        public override void DrawTexture(int x, int y, string textureName, float scale = 1.0f)
        {
            if (!_textures.ContainsKey(textureName)) return;
            Gl.glLoadIdentity();
            const int z = 0;
            TexStruct texStruct = _textures[textureName];
            // Each push of GL_ENABLE_BIT is matched by a pop below, restoring the texture and
            // blend enables. The blend function is not part of the enable bits, so it survives the
            // pops.
            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
            Gl.glEnable(Gl.GL_BLEND);
            // Ordinary alpha blending: the texture's alpha weights it over what is already drawn.
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, texStruct.Num);
            int h = (int)(scale * texStruct.Height);
            int w = (int)(scale * texStruct.Width);

            Gl.glPushMatrix();
            Gl.glTranslated(x, y, 0);
            
            Gl.glRotated(_angle, 0, 0, 1);
            
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f(1.0f, 0.0f); Gl.glVertex3d(+w / 2, +h / 2, z);
            Gl.glTexCoord2f(1.0f, 1.0f); Gl.glVertex3d(+w / 2, -h / 2, z);
            Gl.glTexCoord2f(0.0f, 1.0f); Gl.glVertex3d(-w / 2, -h / 2, z);
            Gl.glTexCoord2f(0.0f, 0.0f); Gl.glVertex3d(-w / 2, +h / 2, z);
            Gl.glEnd();
            
            // The matching glPopMatrix already restores the matrix, so this reverse rotation has
            // no effect on the result.
            Gl.glRotated(-_angle, 0, 0, 1);
            Gl.glPopMatrix();
            Gl.glPopAttrib();
            Gl.glPopAttrib();
            // Leaves the additive blend function set for whatever is drawn next.
            Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ONE);
        }

        /// <summary>
        /// Draws one blockWidth x blockHeight cell of a sprite sheet, centered on (x, y) and
        /// rotated by _angle. Cells are numbered down each column first: column = num / numInY and
        /// row = num % numInY. For a 256x128 sheet with 64x64 blocks, numInX = 4 and numInY = 2,
        /// and num = 5 gives column 2, row 1, texture s 0.5–0.75 and t 0.5–1.0. num = 8 gives
        /// column 4, which is past the last column, so nothing is drawn.
        /// </summary>
        public override void DrawTexturePart(int x, int y, string textureName, int blockWidth, int blockHeight, int num)
        {
            // Zero block sizes return early, before they could be used as divisors.
            if (blockWidth == 0) return;
            if (blockHeight == 0) return;
            if (!_textures.ContainsKey(textureName)) return;
            Gl.glLoadIdentity();
            const int z = 0;
            TexStruct texstruct = _textures[textureName];

            int height = texstruct.Height;
            int width = texstruct.Width;
            int numInX = width / blockWidth;
            int numInY = height / blockHeight;
            // A block larger than the texture leaves a count of 0, and nothing is drawn.
            if (numInX < 1) return;
            if (numInY < 1) return;
            int column = num / numInY;
            int row = num % numInY;
            if (column >= numInX) return;
            if (row >= numInY) return;

            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
            Gl.glEnable(Gl.GL_BLEND);
            // Additive blend: the destination is kept at full weight and the cell is added on top,
            // weighted by its alpha.
            Gl.glBlendFunc(texstruct.BlendParam, Gl.GL_ONE);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, texstruct.Num);
            Gl.glPushMatrix();
            Gl.glTranslated(x, y, 0);
            
            Gl.glRotated(_angle, 0, 0, 1);

            // The cell's pixel bounds are converted to the 0–1 texture coordinates that GL expects
            // by dividing by the texture size.
            float tx1 = blockWidth * column;
            float tx2 = blockWidth * (column + 1);
            float ty1 = blockHeight * row;
            float ty2 = blockHeight * (row + 1);

            tx1 /= width;
            tx2 /= width;
            ty1 /= height;
            ty2 /= height;
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f(tx2, ty1); Gl.glVertex3d(+blockWidth / 2, +blockHeight / 2, z);
            Gl.glTexCoord2f(tx2, ty2); Gl.glVertex3d(+blockWidth / 2, -blockHeight / 2, z);
            Gl.glTexCoord2f(tx1, ty2); Gl.glVertex3d(-blockWidth / 2, -blockHeight / 2, z);
            Gl.glTexCoord2f(tx1, ty1); Gl.glVertex3d(-blockWidth / 2, +blockHeight / 2, z);
            Gl.glEnd();
            Gl.glRotated(-_angle, 0, 0, 1);
            Gl.glPopMatrix();
            Gl.glPopAttrib();
            Gl.glPopAttrib();
            Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ONE);
        }

        /// <summary>
        /// Draws in two passes with its top-left corner at (x, y), with no rotation and no identity
        /// reset. First the mask quad multiplies the framebuffer by the mask color (DST_COLOR,
        /// ZERO): white keeps the background and black clears it. Then the texture is added on top
        /// (ONE, ONE). Both names must already be loaded, because the dictionary indexer throws for
        /// an unknown key.
        /// </summary>
        public override void DrawTextureMasked(int x, int y, string textureName, string textureMaskName)
        {
            TexStruct texMask = _textures[textureMaskName];
            int w = texMask.Width;
            int h = texMask.Height;
            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_DST_COLOR, Gl.GL_ZERO);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, texMask.Num);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f(1.0f, 0.0f); Gl.glVertex3d(x + w, y + h, 0.0);
            Gl.glTexCoord2f(1.0f, 1.0f); Gl.glVertex3d(x + w, y, 0.0);
            Gl.glTexCoord2f(0.0f, 1.0f); Gl.glVertex3d(x, y, 0.0);
            Gl.glTexCoord2f(0.0f, 0.0f); Gl.glVertex3d(x, y + h, 0.0);
            Gl.glEnd();

            // The second quad uses the texture's own size, so it covers exactly the mask's area
            // only when both images are the same size.
            TexStruct tex = _textures[textureName];
            w = tex.Width;
            h = tex.Height;

            Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ONE);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, tex.Num);
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f(1.0f, 0.0f); Gl.glVertex3d(x + w, y + h, 0.0);
            Gl.glTexCoord2f(1.0f, 1.0f); Gl.glVertex3d(x + w, y, 0.0);
            Gl.glTexCoord2f(0.0f, 1.0f); Gl.glVertex3d(x, y, 0.0);
            Gl.glTexCoord2f(0.0f, 0.0f); Gl.glVertex3d(x, y + h, 0.0);
            Gl.glEnd();

            Gl.glPopAttrib();
            Gl.glPopAttrib();
        }
        /// <summary>
        /// Records the height for TextLength and rebuilds the 256 glyph display lists for the named
        /// font.
        /// </summary>
        public override void LoadFont(string fontName, int fontHeight = 12)
        {
            FontHeight = fontHeight;
            BuildFont(fontName,fontHeight);
        }


        public override void LoadFontTexture(string textureName)
        {
        }

        /// <summary>
        /// Sums each byte's outline cell advance, which is measured in units of the font height,
        /// then scales by FontHeight and rounds. Three glyphs of 0.5 each with FontHeight 16 give
        /// 1.5 * 16 + 0.5 = 24.5, which becomes 24 pixels.
        /// </summary>
        private int TextLength(byte[] text)
        {
            float width = text.Sum(b=>glyphMetrics[b].gmfCellIncX);
            
            return (int)(width * FontHeight + 0.5f);
        }

        /// <summary>
        /// Converts the text to the same single-byte codes that PrintOnly draws, so the measured
        /// width matches what is drawn.
        /// </summary>
        public override int TextLength(string text)
        {
            byte[] data = ConvertEncoding(text);
            return TextLength(data);
        }

        /// <summary>
        /// Converts the text to windows-1251 so that each character becomes one byte in 0–255. That
        /// byte indexes both the display lists and glyphMetrics.
        /// </summary>
        private byte[] ConvertEncoding(string text)
        {
            Encoding windows1251 = Encoding.GetEncoding("windows-1251");
            Encoding unicode = Encoding.Unicode;
            byte[] unicodeBytes = unicode.GetBytes(text);
            return Encoding.Convert(unicode, windows1251, unicodeBytes);
        }

        /// <summary>
        /// Moves _encoding to the entry after the current one in Encoding.GetEncodings order,
        /// matching by name. For the list [A, B, C] with C current, the loop sees C last and ends
        /// with isFind false, so the choice wraps to A. If the current name is missing from the
        /// list, _encoding stays unchanged.
        /// </summary>
        private void getNextEnc()       
        {       
            bool wasOrig = false;       
            bool isFind = false;       
     
            foreach (EncodingInfo encoding in Encoding.GetEncodings())       
            {       
                if (wasOrig)       
                {       
                    _encoding = encoding;       
                    isFind = true;       
                    break;       
                }       
                if (encoding.Name == _encoding.Name)       
                {       
                    wasOrig = true;       
                }       
            }       
     
            if (!isFind && wasOrig)       
            {       
                _encoding = Encoding.GetEncodings()[0];       
            }       
        }

        /// <summary>
        /// Draws text with its top edge near y. It temporarily replaces the projection and
        /// modelview matrices and restores them after, so callers' transforms are unaffected. It
        /// also moves the text cursor to the end of the drawn text.
        /// </summary>
        protected override void PrintOnly(int x, int y, string text)
        {
            byte[] data = ConvertEncoding(text);
            // Four enable-bit pushes, matched by the four pops at the end, restore the depth,
            // texture, alpha-test and blend enables.
            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);
            Gl.glPushAttrib(Gl.GL_ENABLE_BIT);

            Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glDisable(Gl.GL_TEXTURE_2D);

            Gl.glEnable(Gl.GL_ALPHA_TEST);
            Gl.glEnable(Gl.GL_BLEND);

            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Gl.glOrtho(0, _formOpenGl.Width, _formOpenGl.Height, 0, -1, 1);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();

            // glWindowPos takes window coordinates with the origin at the bottom-left, so y is
            // flipped and moved down 16 pixels. With a form height of 600 and y = 100, the raster
            // position lands at y = 484.
            Gl.glWindowPos2iARB(x, _formOpenGl.Height - y - 16);

            // Saving the list bit restores the previous glListBase after the call. Each byte b
            // then runs display list _fontBasePtr + b, and each glyph advances the raster position
            // by itself.
            Gl.glPushAttrib(Gl.GL_LIST_BIT);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glListBase(_fontBasePtr);
            Gl.glCallLists(data.Length, Gl.GL_UNSIGNED_BYTE, data);
            Gl.glPopAttrib();

            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glPopMatrix();
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glPopMatrix();

            Gl.glPopAttrib();
            Gl.glPopAttrib();
            Gl.glPopAttrib();
            Gl.glPopAttrib();

            _textCursorX = x + TextLength(data);
            _textCursorY = y;
        }

        /// <summary>
        /// Starts a frame by clearing to the stored background color and resetting the modelview
        /// matrix.
        /// </summary>
        public override void BeginDraw()
        {
            Gl.glClearColor(backgroundColorR, backgroundColorG, backgroundColorB, backgroundColorA);
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
            Gl.glLoadIdentity();
        }

        /// <summary>
        /// Invalidate makes the control repaint. With AutoSwapBuffers set in InitVisualization2,
        /// that repaint presents the back buffer.
        /// </summary>
        public override void FlushDrawing()
        {
            Gl.glFlush();
            _formOpenGl.oglView.Invalidate();
        }
        /// <summary>
        /// Adds to the current angle rather than replacing it: Rotate(30) twice gives 60 degrees
        /// until RotateReset.
        /// </summary>
        public override void Rotate(int angle)
        {
            _angle += angle;
        }

        public override void RotateReset()
        {
            _angle = 0;
        }

        /// <summary>
        /// Reserves 256 lists starting at _fontBasePtr and selects the GDI font into the context's
        /// DC. It builds outline lists, which fill glyphMetrics, then builds bitmap lists under the
        /// same 256 names, replacing the outlines. PrintOnly therefore draws bitmaps, while
        /// TextLength keeps using the outline advances. Finally the old font is selected back in
        /// before the created font is deleted.
        /// </summary>
        private void BuildFont(string fontName, int fontHeight)
        {
            _fontBasePtr = Gl.glGenLists(256);
            IntPtr font = Gdi.CreateFont(-fontHeight,    // Height Of Font (we are using negative value to specify maximum character height)
                                          0,    // Width Of Font (we want the computer to calculate best width)
                                          0,    // Angle Of Escapement
                                          0,    // Orientation Angle
                                          Gdi.FW_BOLD,    // Font Weight
                                          false,    // Italic
                                          false,    // Underline
                                          false,    // Strikeout
                                          Gdi.DEFAULT_CHARSET,    // Character Set Identifier
                                          Gdi.OUT_TT_PRECIS,    // Output Precision
                                          Gdi.CLIP_DEFAULT_PRECIS,    // Clipping Precision
                                          Gdi.ANTIALIASED_QUALITY,    // Fonts Output Quality
                                          Gdi.FF_DONTCARE | Gdi.DEFAULT_PITCH,    // Family And Pitch
                                          fontName);    // Font Name

            IntPtr oldfont;
            IntPtr hDC = Wgl.wglGetCurrentDC();
            oldfont = Gdi.SelectObject(hDC, font);          // Selects The Font We Want
            Wgl.wglUseFontOutlinesA(hDC,        // Select The Current DC
                 0,          // Starting Character
                 256,        // Number Of Display Lists To Build
                 _fontBasePtr,       // Starting Display Lists
                 0.0f,       // Deviation From The True Outlines
                 0.0f,       // Font Thickness In The Z Direction
                 Wgl.WGL_FONT_POLYGONS,     // Use Polygons, Not Lines
                 glyphMetrics);  // Address Of Buffer To Recieve Data

            Wgl.wglUseFontBitmapsA(hDC, 0, 256, _fontBasePtr);


            Gdi.SelectObject(hDC, oldfont);
            Gdi.DeleteObject(font);
        }

        /// <summary>
        /// Builds 256 display lists from a 16x16 glyph atlas stored under TextureFont. Each list
        /// draws a 16x16 quad and then moves 10 units right, so a run of glCallLists lays
        /// characters side by side. Character i uses atlas cell (i % 16, i / 16), and each cell
        /// spans 0.0625 in texture space. For i = 65, s runs 0.0625–0.125 and t runs 0.6875–0.75,
        /// with t counted down from the top. Without the atlas texture it returns and leaves
        /// _fontBasePtr as it was.
        /// </summary>
        private void BuildFont2()
        {
            if (!_textures.ContainsKey(TextureFont)) return;

            _fontBasePtr = Gl.glGenLists(256);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, _textures[TextureFont].Num);

            for (int i = 0; i < 256; i++)
            {
                float x = (i % 16) / 16.0f;
                float y = i / 16 / 16.0f;

                Gl.glNewList(_fontBasePtr + i, Gl.GL_COMPILE);
                Gl.glBegin(Gl.GL_QUADS);
                Gl.glTexCoord2f(x, 1 - y - 0.0625f); Gl.glVertex2i(0, 16);
                Gl.glTexCoord2f(x + 0.0625f, 1 - y - 0.0625f); Gl.glVertex2i(16, 16);
                Gl.glTexCoord2f(x + 0.0625f, 1 - y); Gl.glVertex2i(16, 0);
                Gl.glTexCoord2f(x, 1 - y); Gl.glVertex2i(0, 0);
                Gl.glEnd();
                Gl.glTranslated(10, 0, 0);
                Gl.glEndList();
            }
        }

        /// <summary>
        /// Creates a GL texture from tightly packed pixels and leaves it bound. The format passed
        /// in is used for both the internal and the source layout.
        /// </summary>
        private static uint MakeGlTexture(int format, IntPtr pixels, int w, int h)
        {
            uint texture;

            Gl.glGenTextures(1, out texture);
            // An alignment of 1 lets rows of any length be read correctly. A 3-pixel-wide RGB row
            // is 9 bytes, and the default alignment of 4 would expect 12.
            Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, texture);

            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
            // Neither filter uses mipmaps, so the single uploaded level is enough for the texture
            // to be complete.
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
            // GL_REPLACE makes texels ignore the current glColor, so SetColor does not tint
            // textures.
            Gl.glTexEnvf(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_REPLACE);

            switch (format)
            {
                case Gl.GL_RGB:
                    Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGB, w, h, 0, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);
                    break;
                case Gl.GL_RGBA:
                    Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, w, h, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, pixels);
                    break;
            }
            return texture;
        }

        /// <summary>
        /// Draws the "WTCursor" texture centered on the given pixel, inside its own pixel-space
        /// projection, and restores both matrices afterward. The cursor image is also rotated by
        /// the current _angle, because DrawTexture applies it.
        /// </summary>
        public void DrawCursor(int cursorX, int cursorY)
        {
            Gl.glMatrixMode(Gl.GL_PROJECTION);                          // change matrix mode to projection
            Gl.glPushMatrix();
            Gl.glLoadIdentity();										// reset the active matrix - projection matrix
            Glu.gluOrtho2D(0, _formOpenGl.Width, _formOpenGl.Height, 0);// setup orthographic projection
            Gl.glMatrixMode(Gl.GL_MODELVIEW);							// change matrix mode to modelview		
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            DrawTexture(cursorX, cursorY, "WTCursor");
            Gl.glMatrixMode(Gl.GL_PROJECTION);                          // change matrix mode to projection			
            Gl.glPopMatrix();											// remove the active matri - projection matrix from stack, restore old matrix
            Gl.glMatrixMode(Gl.GL_MODELVIEW);                           // change matrix mode to modelview
            Gl.glPopMatrix();                                           // remove the active matri - modelview matrix from stack, restore old matrix
            
            double[] modelview = new double[16]; 
			Gl.glGetDoublev( Gl.GL_MODELVIEW_MATRIX, modelview );
			double[] projection = new double[16]; 
			Gl.glGetDoublev( Gl.GL_PROJECTION_MATRIX, projection ); 
			int[] viewport = new int[4]; 
			Gl.glGetIntegerv( Gl.GL_VIEWPORT, viewport );
        }
    }
}
