/*
 * Base class for walk-through map blocks. It holds the block type, its map position, an offset
 * that subclasses change in work, and the controller. GetCollision tests the block's shifted
 * position against a box around a point, widened by the movement. The controller is not
 * serialized, so Reset must supply it again after deserialization.
 */
using System;
using Base.Controller;

namespace VisualizationDebug.WalkThrough.Blocks
{
	[Serializable]
	class WTMapObject
	{
		/// <summary>
		/// Excluded from serialization, so it is null after deserializing until Reset sets it.
		/// </summary>
		[NonSerialized]
		protected TController _controller;
		public WTTypeBlocks typeBlock;
		public int mapCoordX;
		public int mapCoordY;
		public int offsetX;
		public int offsetY;
		public void InitBase(TController controler, int X, int Y, WTTypeBlocks tBlock)
		{
			_controller = controler;
			mapCoordX = X;
			mapCoordY = Y;
			offsetX = 0;
			offsetY = 0;
			typeBlock = tBlock;
		}

		public virtual bool GetCollision(int x, int y, int dX, int dY)
		{
			bool hit = false;
			int x1 = 0;
			int x2 = 0;
			int y1 = 0;
			int y2 = 0;
			// x1..x2 and y1..y2 widen the box on the side the move goes toward, for example dX =
			// -5 gives x1 = -5, x2 = 0.
			if (dX < 0)
			{
				x1 = dX;
				x2 = 0;
			}
			if (dX > 0)
			{
				x1 = 0;
				x2 = dX;
			}
			if (dY < 0)
			{
				y1 = dY;
				y2 = 0;
			}
			if (dY > 0)
			{
				y1 = 0;
				y2 = dY;
			}

			// The box widened along the horizontal movement only; for x = 100 and dX = -5 it spans
			// 79 to 128, both exclusive.
			if (
				x - 16 + 4 + x1 < mapCoordX + offsetX &&
				mapCoordX + offsetX < x + x2 + 32 - 4)
			{
				if (
					y - 8 - 2 < mapCoordY + offsetY &&
					mapCoordY + offsetY < y + 8 + 2)
					hit = true;
			}
			// The same test widened along the vertical movement, so a diagonal move does not sweep
			// the corner region.
			if (
				y - 8 - 2 + y1 < mapCoordY + offsetY &&
				mapCoordY + offsetY < y + 8 + 2 + y2)
			{
				if (
					x - 16 + 4 < mapCoordX + offsetX &&
					mapCoordX + offsetX < x + 32 - 4)
					hit = true;
			}
			return hit;
		}
		public virtual void work()
		{
		}

		public virtual void Reset(TController controller, bool global)
		{
			_controller = controller;
		}

		public virtual void Delete()
		{
			_controller = null;
		}
	}
}
