/*
 * Holds one upgrade's type, name, description, three costs and whether it is set. Setters are
 * protected, so outside code changes state only through Gain and ChangeCost.
 */
namespace VisualizationDebug.WalkThrough
{
    class WTUpgradeInfo
    {
        public EnumUpgrades UpgradeType { get; protected set; }
        public string Name { get; protected set; }
        public string Description { get; protected set; }
        public bool IsSetted { get; protected set; }

        public int GainCost { get; protected set; }

        public int UseCost1 { get; protected set; }
        public int UseCost2 { get; protected set; }


        public WTUpgradeInfo(EnumUpgrades upgradeType, string name, string description, int gainCost, int useCost1, int useCost2)
        {
            this.UpgradeType = upgradeType;
            this.Name = name;
            this.Description = description;
            this.IsSetted = false;
            this.GainCost = gainCost;
            this.UseCost1 = useCost1;
            this.UseCost2 = useCost2;
        }

        public void Gain(bool isSetted = true)
        {
            // Passing false clears the flag again.
            IsSetted = isSetted;
        }

        public void ChangeCost(int gainCost, int useCost1, int useCost2)
        {
            // Each cost shifts by its delta and is then clamped at zero. For example, GainCost 5
            // with a delta of -8 becomes -3, then 0.
            GainCost += gainCost;
            UseCost1 += useCost1;
            UseCost2 += useCost2;
            if (GainCost < 0) GainCost = 0;
            if (UseCost1 < 0) UseCost1 = 0;
            if (UseCost2 < 0) UseCost2 = 0;
        }
    }
}
