/*
 * Lists the four states a rocket block can be in.
 */
namespace VisualizationDebug.WalkThrough.Blocks
{
    internal enum WTRocketStates { Prepare, Fly, Explode, Garbage }
}
