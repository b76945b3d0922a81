using System;

namespace VisualizationDebug.WalkThrough
{
    /// <summary>
    /// An ignition point of sparks in screen coordinates; the particle view counts TTL down while
    /// it burns.
    /// </summary>
    class WTParticleViewEventArgs : EventArgs
    {
        public int startX { get; private set; }
        public int startY { get; private set; }
        public int TTL { get; set; }

        public static WTParticleViewEventArgs start(int x, int y, int ttl)
        {
            return new WTParticleViewEventArgs { startX = x, startY = y, TTL = ttl };
        }
    }
}
