/*
 * Event payload that carries a list of rocket models; send stores the given list reference, not a
 * copy.
 */
using System;
using System.Collections.Generic;

namespace VisualizationDebug.WalkThrough
{
	class WTRocketsEventArgs : EventArgs
	{
		public List<WTRocketModel> _rockets;
		public static WTRocketsEventArgs send(List<WTRocketModel> rockets)
		{
			WTRocketsEventArgs wrea = new WTRocketsEventArgs();
			wrea._rockets = rockets;
			return wrea;
		}
	}
}
