/*
 * Possible states of an upgrade: absent, present, in use, stopped.
 */
namespace VisualizationDebug.WalkThrough
{
    internal enum UpgradesState
    {
        None, Present, InUse, Stopped
    }
}
