namespace VisualizationDebug.WalkThrough {
	/// <summary>
	/// Level data: medal time limits with their scores, a file number and the best time reached;
	/// set only through the factory methods and the setters below.
	/// </summary>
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
			WTMapInfo wTMapInfo = new WTMapInfo();
			wTMapInfo.MapName = mapName;
			wTMapInfo.MapDescription = description;
			wTMapInfo.MapScore = mapScore;
			wTMapInfo.MapTimeGold = mapTimeGold;
			wTMapInfo.MapTimeSylver = mapTimeSylver;
			wTMapInfo.MapTimeBronze = mapTimeBronze;
			return wTMapInfo;
		}

		/// <summary>
		/// Same as Full, plus the medal scores and the file number.
		/// </summary>
		public static WTMapInfo Full2(string mapName, string description, int mapScore, System.TimeSpan mapTimeGold, System.TimeSpan mapTimeSylver, System.TimeSpan mapTimeBronze, int mapTimeGoldScore, int mapTimeSylverScore, int mapTimeBronzeScore, int fileNum) {
			WTMapInfo wTMapInfo = Full(mapName, description, mapScore, mapTimeGold, mapTimeSylver, mapTimeBronze);
			wTMapInfo.MapTimeGoldScore = mapTimeGoldScore;
			wTMapInfo.MapTimeSylverScore = mapTimeSylverScore;
			wTMapInfo.MapTimeBronzeScore = mapTimeBronzeScore;
			wTMapInfo.FileNum = fileNum;
			return wTMapInfo;
		}

		public void MapTimeBestSet(System.TimeSpan time) {
			// Zero means no best time yet, so the first time is always stored; after that only a
			// shorter time replaces it.
			if (MapTimeBest > System.TimeSpan.Zero) {
				if (time < MapTimeBest) {
					MapTimeBest = time;
				}
			} else {
				MapTimeBest = time;
			}
		}

		/// <summary>
		/// Field 0 does nothing; fields 1 to 7 step a score by 100 or a time by 5 seconds per unit
		/// of direction, e.g. direction -1 on field 2 takes 5 s off the gold time. Any other field
		/// is ignored.
		/// </summary>
		public void SetValue(int num, int direction) {
			if (num != 0) {
				System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(direction * 5);
				int num2 = direction * 100;
				switch (num) {
					case 1:
						MapScore += num2;
						break;
					case 2:
						MapTimeGold += timeSpan;
						break;
					case 3:
						MapTimeGoldScore += num2;
						break;
					case 4:
						MapTimeSylver += timeSpan;
						break;
					case 5:
						MapTimeSylverScore += num2;
						break;
					case 6:
						MapTimeBronze += timeSpan;
						break;
					case 7:
						MapTimeBronzeScore += num2;
						break;
				}
			}
		}
	}
}
