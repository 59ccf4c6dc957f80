/*
 * Property type codes as int constants; codes 8 to 11 have no name here, so PropertyTypesCount is
 * 13, one past ColorF, and not the count of named codes.
 */
namespace Pulse.Resource.SceneBin
{
	public struct PropertyTypeResource
	{
		public const int Bool = 0;

		public const int Int = 1;

		public const int Float = 2;

		public const int Vector2D = 3;

		public const int Size = 4;

		public const int Rectangle = 5;

		public const int Color = 6;

		public const int String = 7;

		public const int ColorF = 12;

		public const int PropertyTypesCount = 13;

		public string Name;

		public int Type;
	}
}
