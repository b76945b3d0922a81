/*
 * Event argument for a change of player energy. Damage and Use fill in the amount and whether it
 * is damage, with IsDone false. Done sets IsDone, and the sender checks it after raising the
 * event. WTRocketsModel.RocketStart does this and launches only when it is true.
 */
using System;

namespace VisualizationDebug.WalkThrough
{
    internal class WTPlayerEnergyEventArgs : System.EventArgs
    {
        public int EnergyDecrease { get; protected set; }

        public bool IsDamage { get; protected set; }

        public bool IsDone { get; protected set; }

        public void Done()
        {
            IsDone = true;
        }

        static public WTPlayerEnergyEventArgs Damage(int energy)
        {
            WTPlayerEnergyEventArgs r = new WTPlayerEnergyEventArgs();
            r.IsDamage = true;
            r.EnergyDecrease = energy;
            r.IsDone = false;
            return r;
        }

        static public WTPlayerEnergyEventArgs Use(int energy)
        {
            WTPlayerEnergyEventArgs r = new WTPlayerEnergyEventArgs();
            r.IsDamage = false;
            r.EnergyDecrease = energy;
            r.IsDone = false;
            return r;
        }
    }
}
