/*
 * Names each kind of upgrade; members are referenced by name.
 */
namespace VisualizationDebug.WalkThrough
{
    internal enum EnumUpgrades
    {
        Warheads1, Warheads2,
        AutoPilot, AirBag,
        Shield, Kadmium, Molibden, Guidance,
        Cyber1, Cyber2, Optim,
        Deal, Mecenat, Regeneration, Spring, Cargo, Logistics
    }
}
