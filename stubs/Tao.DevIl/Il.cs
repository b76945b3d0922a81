// Stand-in binding for Tao.DevIl, which no package registry serves: only the members
// VisualizationOpenGL calls, bound to Debian's native DevIL (libIL.so.1, package libdevil1c2).
using System;
using System.Runtime.InteropServices;

namespace Tao.DevIl
{
    public static class Il
    {
        private const string Lib = "libIL.so.1";

        // Values from DevIL's IL/il.h.
        public const int IL_ORIGIN_SET = 0x0600;
        public const int IL_IMAGE_WIDTH = 0x0DE4;
        public const int IL_IMAGE_HEIGHT = 0x0DE5;
        public const int IL_IMAGE_BITS_PER_PIXEL = 0x0DE9;

        [DllImport(Lib)] public static extern void ilInit();
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] public static extern bool ilEnable(int mode);
        [DllImport(Lib)] public static extern void ilBindImage(int image);
        // ILconst_string is char const* on Linux builds; Mono marshals LPStr as UTF-8.
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool ilLoadImage([MarshalAs(UnmanagedType.LPStr)] string fileName);
        // DevIL takes the alpha as a double and clamps it to 0..1, so 255 means fully opaque.
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.I1)] public static extern bool ilSetAlpha(double alphaValue);
        [DllImport(Lib)] public static extern int ilGetInteger(int mode);
        [DllImport(Lib)] public static extern IntPtr ilGetData();

        // ILsizei is size_t, so the count is pointer sized. The caller always passes one image.
        [DllImport(Lib, EntryPoint = "ilGenImages")] private static extern void GenImages(UIntPtr num, out int images);
        [DllImport(Lib, EntryPoint = "ilDeleteImages")] private static extern void DeleteImages(UIntPtr num, ref int images);

        public static void ilGenImages(int num, out int images) => GenImages((UIntPtr)num, out images);
        public static void ilDeleteImages(int num, ref int images) => DeleteImages((UIntPtr)num, ref images);
    }
}
