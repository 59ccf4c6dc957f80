/*
 * Turns a runtime Type into a call to a generic method. Only types[0] is examined: an exact match
 * with bool, int, float, Color, Vector2D, Size, Rectangle or string calls
 * functions.Function<T>(context). An empty array calls the non-generic Function, and any other
 * type throws NotImplementedException.
 */
using System;

namespace Pulse
{
    public static class Type2Generic
    {
		public static TResult Process<TContext, TResult>(Type[] types, TContext context, IGenericFunctions<TContext, TResult> functions)
		{
			if (types.Length == 0)
				return functions.Function(context);
						
			Type type = types[0];
			
			//type-id to type convertions. from base to derivatives 
			if (type == typeof(bool))
				return functions.Function<bool>(context);
			if (type == typeof(int))
				return functions.Function<int>(context);
			if (type == typeof(float))
				return functions.Function<float>(context);
			if (type == typeof(Color))
				return functions.Function<Color>(context);
			if (type == typeof(Vector2D))
				return functions.Function<Vector2D>(context);
			if (type == typeof(Size))
				return functions.Function<Size>(context);
			if (type == typeof(Rectangle))
				return functions.Function<Rectangle>(context);
			if (type == typeof(string))
				return functions.Function<string>(context);


			//default:
			throw new NotImplementedException();
		}
	}
}
