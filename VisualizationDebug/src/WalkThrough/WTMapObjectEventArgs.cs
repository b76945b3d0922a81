/*
 * Carries one WTMapObject through a controller event; send fills the public field, which a handler
 * can also reassign.
 */
using VisualizationDebug.WalkThrough.Blocks;

namespace VisualizationDebug.WalkThrough
{
    /// <summary>
    /// EventArgs для передачи блока карты
    /// </summary>
    class WTMapObjectEventArgs : System.EventArgs
    {
        public WTMapObject _obj;

        static public WTMapObjectEventArgs send(WTMapObject obj)
        {
            WTMapObjectEventArgs args = new WTMapObjectEventArgs();
            args._obj = obj;
            return args;
        }
    }
}
