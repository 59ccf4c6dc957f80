/*
 * Orders drawables by ascending DrawOrder, using the difference of the two values.
 */
using System.Collections.Generic;

namespace Pulse.Components
{
	internal class DrawableComparer<T> : IComparer<T>
		where T : IDrawable
	{
		public DrawableComparer()
		{
		}

		public int Compare(T x, T y)
		{
			return x.DrawOrder - y.DrawOrder;
		}
	}
}
