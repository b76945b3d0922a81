/*
 * Holds one map's name, description, score, gold, Sylver and bronze target times with their
 * scores, a file number and the best time achieved. Full fills the basic fields, and Full2 builds
 * on it to add the tier scores and file number; any field that neither method sets stays at zero.
 * MapTimeBestSet keeps the fastest time recorded, and SetValue nudges one numeric field by a fixed
 * step.
 */
namespace VisualizationDebug.WalkThrough {
	internal class WTMapInfo {
		public string MapName { get; protected set; }

		public string MapDescription { get; protected set; }

		public int MapScore { get; protected set; }

		public int FileNum { get; protected set; }

		public System.TimeSpan MapTimeGold { get; protected set; }

		public int MapTimeGoldScore { get; protected set; }

		public System.TimeSpan MapTimeSylver { get; protected set; }

		public int MapTimeSylverScore { get; protected set; }

		public System.TimeSpan MapTimeBronze { get; protected set; }

		public int MapTimeBronzeScore { get; protected set; }

		public System.TimeSpan MapTimeBest { get; protected set; }

		public static WTMapInfo Full(string mapName, string description, int mapScore, System.TimeSpan mapTimeGold, System.TimeSpan mapTimeSylver, System.TimeSpan mapTimeBronze) {
			WTMapInfo mapInfo = new WTMapInfo();
			mapInfo.MapName = mapName;
			mapInfo.MapDescription = description;
			mapInfo.MapScore = mapScore;
			mapInfo.MapTimeGold = mapTimeGold;
			mapInfo.MapTimeSylver = mapTimeSylver;
			mapInfo.MapTimeBronze = mapTimeBronze;
			return mapInfo;
		}

		public static WTMapInfo Full2(string mapName, string description, int mapScore, System.TimeSpan mapTimeGold, System.TimeSpan mapTimeSylver, System.TimeSpan mapTimeBronze, int mapTimeGoldScore, int mapTimeSylverScore, int mapTimeBronzeScore, int fileNum) {
			WTMapInfo mapInfo = Full(mapName, description, mapScore, mapTimeGold, mapTimeSylver, mapTimeBronze);
			mapInfo.MapTimeGoldScore = mapTimeGoldScore;
			mapInfo.MapTimeSylverScore = mapTimeSylverScore;
			mapInfo.MapTimeBronzeScore = mapTimeBronzeScore;
			mapInfo.FileNum = fileNum;
			return mapInfo;
		}

		/// <summary>
		/// A MapTimeBest of zero or less counts as unset and is replaced by any time; otherwise
		/// only a shorter time replaces it. For example, starting from 0, 90s gives 90s, then 100s
		/// leaves 90s, then 80s gives 80s.
		/// </summary>
		public void MapTimeBestSet(System.TimeSpan time) {
			if (MapTimeBest > System.TimeSpan.Zero) {
				if (time < MapTimeBest) {
					MapTimeBest = time;
				}
			} else {
				MapTimeBest = time;
			}
		}

		/// <summary>
		/// field picks the value (1 score, 2 and 3 gold time and score, 4 and 5 Sylver, 6 and 7
		/// bronze); 0 or any other number changes nothing. direction scales steps of 5 seconds and
		/// 100 points, so field 2 with direction -1 takes 5s off MapTimeGold.
		/// </summary>
		public void SetValue(int field, int direction) {
			if (field != 0) {
				System.TimeSpan timeStep = System.TimeSpan.FromSeconds(direction * 5);
				int scoreStep = direction * 100;
				switch (field) {
					case 1:
						MapScore += scoreStep;
						break;
					case 2:
						MapTimeGold += timeStep;
						break;
					case 3:
						MapTimeGoldScore += scoreStep;
						break;
					case 4:
						MapTimeSylver += timeStep;
						break;
					case 5:
						MapTimeSylverScore += scoreStep;
						break;
					case 6:
						MapTimeBronze += timeStep;
						break;
					case 7:
						MapTimeBronzeScore += scoreStep;
						break;
				}
			}
		}
	}
}
