/*
 * Moves a map block back and forth between 0 and a full offset on each axis, one unit per move.
 * Every other call to work does nothing, so it moves at half the tick rate.
 */
using System;
using System.Linq;
using Base.Controller;

namespace VisualizationDebug.WalkThrough.Blocks
{
	[Serializable]
	class WTBlockMove : WTMapObject
	{
		int offsetXFull = 0;
		int offsetYFull = 0;
		int dx = 0;
		int dy = 0;
		bool pause = false;

		public void Init(int oxf, int oyf)
		{
			offsetXFull = oxf;
			offsetYFull = oyf;
			dx = 1;
			dy = 1;
		}

		public override void work()
		{
			// The flag flips on each call, so only every second call moves the block.
			pause = !pause;
			if (pause) return;
			offsetX += dx;
			// The direction flips only after overshooting, and ClampOffset then clamps back into
			// range, so the block rests one step on each end.
			dx = BounceDirection(0, offsetX, offsetXFull, dx);
			offsetX = ClampOffset(0, offsetX, offsetXFull);
			offsetY += dy;
			dy = BounceDirection(0, offsetY, offsetYFull, dy);
			offsetY = ClampOffset(0, offsetY, offsetYFull);
		}

		/// <summary>
		/// Swapping the bounds lets the full offset be negative: with full -3, offset -4 clamps to
		/// -3 and offset 1 clamps to 0.
		/// </summary>
		private int ClampOffset(int offsetMin, int offsetCurrent, int offsetMax)
		{
			int result = offsetCurrent;
			int min = Math.Min(offsetMin, offsetMax);
			int max = Math.Max(offsetMin, offsetMax);
			if (offsetCurrent < min)
			{
				result = min;
			}
			if (max < offsetCurrent)
			{
				result = max;
			}
			return result;
		}

		/// <summary>
		/// Flips the step only when the offset has passed the bound it is heading toward, and a
		/// zero step stays zero.
		/// </summary>
		private int BounceDirection(int offsetMin, int offsetCurrent, int offsetMax, int dxy)
		{
			if (dxy == 0) return dxy;
			int result = dxy;
			int min = Math.Min(offsetMin, offsetMax);
			int max = Math.Max(offsetMin, offsetMax);
			if (dxy < 0)
			{
				if (offsetCurrent < min)
				{
					result = -dxy;
				}
			}
			else
			{
				if (max < offsetCurrent)
				{
					result = -dxy;
				}
			}
			return result;
		}

		public override void Reset(TController controller, bool global)
		{
			base.Reset(controller, global);
			// Reset sets both steps back to +1 but keeps the current offsets.
			Init(offsetXFull, offsetYFull);
		}
	}
}
