// Stand-in for Windows' WGL/GDI layer (Tao.Platform.Windows), doing the work with GLX and
// System.Drawing: an OpenGL control on the X window of Mono's WinForms X11 driver.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Tao.OpenGl;

namespace Tao.Platform.Windows
{
    public class SimpleOpenGlControl : UserControl
    {
        private IntPtr _display, _context;

        // The pixel format is the window's own visual, so the bit counts are only recorded.
        public byte AccumBits { get; set; }
        public byte ColorBits { get; set; } = 32;
        public byte DepthBits { get; set; } = 16;
        public byte StencilBits { get; set; }
        /// <summary>
        /// AutoCheckErrors is only stored and OnPaint never reads it, so this stub checks no GL
        /// errors after painting, unlike Tao, which queries glGetError there when it is set.
        /// </summary>
        public bool AutoCheckErrors { get; set; }
        public bool AutoFinish { get; set; }
        public bool AutoMakeCurrent { get; set; } = true;
        public bool AutoSwapBuffers { get; set; } = true;

        public SimpleOpenGlControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.DoubleBuffer, false);
        }

        /// <summary>Creates a GLX context for the control's X window and makes it current.</summary>
        public void InitializeContexts()
        {
            if (_context != IntPtr.Zero) return;
            // Unlike Tao, which builds a WGL pixel format on the window's device context from the
            // bit properties, this stub takes the X display from Mono's WinForms X11 driver
            // through reflection, so it throws under any other WinForms back end.
            Type x11 = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            FieldInfo field = x11?.GetField("DisplayHandle", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            _display = field == null ? IntPtr.Zero : (IntPtr)field.GetValue(null);
            if (_display == IntPtr.Zero) throw new InvalidOperationException("Mono WinForms X11 driver not active");
            IntPtr window = Handle;

            // XWindowAttributes starts with six ints, then Visual*; take the window's visual so the
            // GLX context matches its drawable (a different visual gives BadMatch).
            IntPtr attrs = Marshal.AllocHGlobal(256), template = Marshal.AllocHGlobal(128);
            try
            {
                XSync(_display, false);
                if (XGetWindowAttributes(_display, window, attrs) == 0) throw new InvalidOperationException("XGetWindowAttributes failed");
                IntPtr visualId = XVisualIDFromVisual(Marshal.ReadIntPtr(attrs, 24));
                for (int i = 0; i < 128; i += 4) Marshal.WriteInt32(template, i, 0);
                Marshal.WriteIntPtr(template, IntPtr.Size, visualId);      // XVisualInfo.visualid
                IntPtr info = XGetVisualInfo(_display, (IntPtr)1 /* VisualIDMask */, template, out int count);
                if (info == IntPtr.Zero || count < 1) throw new InvalidOperationException("no X visual for the window");
                _context = glXCreateContext(_display, info, IntPtr.Zero, true);
                XFree(info);
            }
            finally { Marshal.FreeHGlobal(attrs); Marshal.FreeHGlobal(template); }
            if (_context == IntPtr.Zero) throw new InvalidOperationException("glXCreateContext failed");
            if (!glXMakeCurrent(_display, window, _context)) throw new InvalidOperationException("glXMakeCurrent failed");
        }

        protected override void OnPaintBackground(PaintEventArgs e) { }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Without a GL context (the form on its own) the control shows its back colour.
            if (_context == IntPtr.Zero) { e.Graphics.Clear(BackColor); base.OnPaint(e); return; }
            if (AutoMakeCurrent) glXMakeCurrent(_display, Handle, _context);
            base.OnPaint(e);
            if (AutoFinish) Gl.glFinish();
            if (AutoSwapBuffers) glXSwapBuffers(_display, Handle);
        }

        protected override void Dispose(bool disposing)
        {
            if (_context != IntPtr.Zero)
            {
                if (glXGetCurrentContext() == _context) glXMakeCurrent(_display, IntPtr.Zero, IntPtr.Zero);
                glXDestroyContext(_display, _context);
                _context = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }

        [DllImport("libX11.so.6")] private static extern int XSync(IntPtr display, bool discard);
        [DllImport("libX11.so.6")] private static extern int XGetWindowAttributes(IntPtr display, IntPtr window, IntPtr attributes);
        [DllImport("libX11.so.6")] private static extern IntPtr XVisualIDFromVisual(IntPtr visual);
        [DllImport("libX11.so.6")] private static extern IntPtr XGetVisualInfo(IntPtr display, IntPtr mask, IntPtr template, out int count);
        [DllImport("libX11.so.6")] private static extern int XFree(IntPtr data);
        [DllImport("libGL.so.1")] private static extern IntPtr glXCreateContext(IntPtr display, IntPtr visualInfo, IntPtr share, bool direct);
        [DllImport("libGL.so.1")] private static extern bool glXMakeCurrent(IntPtr display, IntPtr drawable, IntPtr context);
        [DllImport("libGL.so.1")] private static extern IntPtr glXGetCurrentContext();
        [DllImport("libGL.so.1")] private static extern void glXSwapBuffers(IntPtr display, IntPtr drawable);
        [DllImport("libGL.so.1")] private static extern void glXDestroyContext(IntPtr display, IntPtr context);
    }
}
