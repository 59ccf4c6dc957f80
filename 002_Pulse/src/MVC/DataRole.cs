/*
 * Integer role codes 1, 2 and 4, each a separate bit.
 */
namespace Pulse.MVC
{
	public static class DataRole
	{
		public const int DataType = 1;
		public const int Order = 2;
		public const int UserRole = 4;
	}
}
