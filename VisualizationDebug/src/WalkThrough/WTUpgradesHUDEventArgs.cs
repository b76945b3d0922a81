using System;

namespace VisualizationDebug.WalkThrough
{
    /// <summary>
    /// State of one upgrade for the HUD icons. Time1 and Time2 are the two bars under an icon, in
    /// percent until ToLength turns them into pixels.
    /// </summary>
    class WTUpgradesHUDEventArgs : EventArgs
    {
        public EnumUpgrades UpgradeType { get; private set; }
        public UpgradesState State { get; private set; }
        public int Time1 { get; private set; }
        public int Time2 { get; private set; }

        public static WTUpgradesHUDEventArgs SendState(EnumUpgrades upgradeType, UpgradesState state)
        {
            return new WTUpgradesHUDEventArgs { UpgradeType = upgradeType, State = state };
        }

        public static WTUpgradesHUDEventArgs Copy(WTUpgradesHUDEventArgs other)
        {
            return new WTUpgradesHUDEventArgs { UpgradeType = other.UpgradeType, State = other.State, Time1 = other.Time1, Time2 = other.Time2 };
        }

        /// <summary>
        /// Scales both bars to a full length in pixels, e.g. 50 percent of 32 gives 16.
        /// </summary>
        public void ToLength(int length)
        {
            Time1 = Time1 * length / 100;
            Time2 = Time2 * length / 100;
        }
    }
}
