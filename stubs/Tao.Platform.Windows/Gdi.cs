// Stand-in for Windows' WGL/GDI layer (Tao.Platform.Windows), doing the work with GLX and
// System.Drawing: GDI font objects are plain records that Wgl renders with System.Drawing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Tao.Platform.Windows
{
    public static class Gdi
    {
        // Values from wingdi.h.
        public const int FW_BOLD = 700;
        public const int DEFAULT_CHARSET = 1;
        public const int OUT_TT_PRECIS = 4;
        public const int CLIP_DEFAULT_PRECIS = 0;
        public const int ANTIALIASED_QUALITY = 4;
        public const int FF_DONTCARE = 0;
        public const int DEFAULT_PITCH = 0;

        [StructLayout(LayoutKind.Sequential)]
        public struct GLYPHMETRICSFLOAT
        {
            /// <summary>Horizontal advance in em units.</summary>
            public float gmfCellIncX;
        }

        internal sealed class FontRecord
        {
            public string Name;
            public int Height, Weight;
        }

        private static readonly Dictionary<IntPtr, IntPtr> Selected = new Dictionary<IntPtr, IntPtr>();

        /// <summary>Only height, weight and face name are kept; the other arguments are accepted and ignored.</summary>
        public static IntPtr CreateFont(int height, int width, int escapement, int orientation, int weight,
            bool italic, bool underline, bool strikeOut, int charSet, int outputPrecision, int clipPrecision,
            int quality, int pitchAndFamily, string faceName)
        {
            var font = new FontRecord { Name = faceName, Height = Math.Abs(height), Weight = weight };
            return GCHandle.ToIntPtr(GCHandle.Alloc(font));
        }

        /// <summary>Selects obj into hdc and returns the object selected there before.</summary>
        public static IntPtr SelectObject(IntPtr hdc, IntPtr obj)
        {
            Selected.TryGetValue(hdc, out IntPtr old);
            Selected[hdc] = obj;
            return old;
        }

        public static bool DeleteObject(IntPtr obj)
        {
            if (obj == IntPtr.Zero) return false;
            GCHandle.FromIntPtr(obj).Free();
            return true;
        }

        internal static FontRecord SelectedFont(IntPtr hdc) =>
            Selected.TryGetValue(hdc, out IntPtr h) && h != IntPtr.Zero ? GCHandle.FromIntPtr(h).Target as FontRecord : null;
    }
}
