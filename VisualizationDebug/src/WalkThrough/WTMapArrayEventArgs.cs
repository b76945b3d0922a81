/*
 * Event argument that carries a WTMapArray. send builds one holding the given map in _map for
 * handlers to read.
 */
using System;
using VisualizationDebug.WalkThrough;
using VisualizationDebug.WalkThrough.Blocks;

namespace VisualizationDebug.WalkThrough
{
    /// <summary>
    /// EventArgs для передачи карты
    /// </summary>
    class WTMapArrayEventArgs : System.EventArgs
    {
        public WTMapArray _map;

        static public WTMapArrayEventArgs send(WTMapArray map)
        {
            WTMapArrayEventArgs args = new WTMapArrayEventArgs();
            args._map = map;
            return args;
        }
    }
}
