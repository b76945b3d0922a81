/*
 * Carries the statistics and scores of a finished level to the victory view. Create returns an
 * instance with zero counts, zero time, FullEnding false and an empty message string. The sender
 * can therefore fill only the fields it knows.
 */
using System;

namespace VisualizationDebug.WalkThrough
{
    internal class WTVictoryViewEventArgs : EventArgs
    {
        public int SecretsAll { get; set; }
        public int SecretsFounded { get; set; }
        public TimeSpan Time { get; set; }
        public int CountShots { get; set; }
        public int SparesAll { get; set; }
        public int SparesGet { get; set; }
        public int TotalScore { get; set; }
        public int PatronScore { get; set; }
        public int CountWallCrashes { get; set; }
        public int LevelNum { get; set; }
        public int LevelScore { get; set; }
        public int LevelTimeScore { get; set; }
        public string LevelTimeScoreMsg { get; set; }
        public bool FullEnding { get; set; }

        public static WTVictoryViewEventArgs Create()
        {
            var ret = new WTVictoryViewEventArgs();
            ret.SecretsAll = 0;
            ret.SecretsFounded = 0;
            ret.Time = TimeSpan.Zero;
            ret.CountShots = 0;
            ret.SparesAll = 0;
            ret.SparesGet = 0;
            ret.TotalScore = 0;
            ret.PatronScore = 0;
            ret.CountWallCrashes = 0;
            ret.LevelNum = 0;
            ret.LevelScore = 0;
            ret.LevelTimeScore = 0;
            // Set explicitly so that the message is never null, unlike a plain new instance.
            ret.LevelTimeScoreMsg = "";
            ret.FullEnding = false;
            return ret;
        }
    }
}
