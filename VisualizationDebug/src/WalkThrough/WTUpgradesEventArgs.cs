using System;

namespace VisualizationDebug.WalkThrough
{
    /// <summary>
    /// Send carries an upgrade's record to the ship, rockets and shop ("WTUpgradeUpdate"); Get asks
    /// for one upgrade by its type ("WTUpgradeSet").
    /// </summary>
    class WTUpgradesEventArgs : EventArgs
    {
        public WTUpgradeInfo Upgrade { get; private set; }
        public EnumUpgrades NeededType { get; private set; }

        public static WTUpgradesEventArgs Send(WTUpgradeInfo upgrade)
        {
            return new WTUpgradesEventArgs { Upgrade = upgrade };
        }

        public static WTUpgradesEventArgs Get(EnumUpgrades neededType)
        {
            return new WTUpgradesEventArgs { NeededType = neededType };
        }
    }
}
