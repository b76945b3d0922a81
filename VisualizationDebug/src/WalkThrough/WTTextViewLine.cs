/*
 * One timed, coloured text line whose vertical offset eases back to zero and whose alpha fades as
 * its display time runs out.
 */
namespace VisualizationDebug.WalkThrough {
	internal class WTTextViewLine {
		private int offset;

		private System.Drawing.Color Color;

		private int Alpha;

		public string Msg { get; protected set; }

		public int TimeToView { get; protected set; }

		public bool Continued { get; protected set; }

		public WTTextViewLine(System.Drawing.Color color, string msg, int timeToView, bool continued) {
			offset = 0;
			Color = color;
			Alpha = 255;
			Msg = msg;
			TimeToView = timeToView;
			Continued = continued;
		}

		/// <summary>
		/// Moves offset toward zero by 1 per call when positive and by 2 when negative: -3 gives
		/// -1, then 1, then 0.
		/// </summary>
		public int Offset() {
			if (offset > 0)
				offset--;
			if (offset < 0)
				offset += 2;
			return offset;
		}

		public void OffsetChange(int offsetChange) {
			offset += offsetChange;
		}

		public System.Drawing.Color GetColor() {
			DecreaseTimeToView();
			return System.Drawing.Color.FromArgb(Alpha, Color);
		}

		/// <summary>
		/// Runs on every GetColor call. Alpha stays full until TimeToView drops below 100, then
		/// fades linearly: 50 gives 127, and negative values give 0.
		/// </summary>
		private void DecreaseTimeToView() {
			TimeToView--;
			if (TimeToView < 100) {
				Alpha = 0;
				if (TimeToView >= 0) {
					Alpha = TimeToView * 255 / 100;
				}
			}
		}
	}
}
