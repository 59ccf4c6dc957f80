/*
 * A stateless type whose private constructor leaves Value as its only instance.
 */
namespace BelviRen.Utils
{
	public class NullType
	{
		private NullType() {}

		public static readonly NullType Value = new NullType();
	}
}
