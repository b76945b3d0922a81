using System;
using System.Drawing;

namespace Base
{
    /// <summary>
    /// Rewrites a decoded image in place before it becomes a texture. data holds width * height
    /// pixels of bpp bits, rows one after another.
    /// </summary>
    public abstract class TProgrammTexture
    {
        public abstract void Modify(IntPtr data, int width, int height, int bpp, Color colorFrom, Color colorTo);
    }
}
