/*
 * Describes JSON shapes for colors, points, sizes, rectangles, 2D vectors and textured vertices.
 * Each field is mapped to a one-letter key through JsonMember.
 */
using System;

using Pulse.Json;

namespace Pulse.Resource.CommonJson
{
	public struct ColorDescription
	{
		/// <summary>
		/// ColorDescription holds one byte (0 to 255) per channel, while ColorFDescription holds
		/// floats under the same keys.
		/// </summary>
		[JsonMember("r")]
		public Byte R;

		[JsonMember("g")]
		public Byte G;

		[JsonMember("b")]
		public Byte B;

		[JsonMember("a")]
		public Byte A;
	}

	public struct ColorFDescription
	{
		[JsonMember("r")]
		public Single R;

		[JsonMember("g")]
		public Single G;

		[JsonMember("b")]
		public Single B;

		[JsonMember("a")]
		public Single A;
	}

	public struct PointDescription
	{
		[JsonMember("x")]
		public Int32 X;

		[JsonMember("y")]
		public Int32 Y;
	}

	public struct SizeDescription
	{
		[JsonMember("w")]
		public Int32 Width;

		[JsonMember("h")]
		public Int32 Height;
	}

	public struct RectangleDescription
	{
		/// <summary>
		/// RectangleDescription combines the point keys x and y with the size keys w and h in one
		/// object, all with integer values.
		/// </summary>
		[JsonMember("x")]
		public Int32 X;

		[JsonMember("y")]
		public Int32 Y;

		[JsonMember("w")]
		public Int32 Width;

		[JsonMember("h")]
		public Int32 Height;
	}

	public struct Vector2DDescription
	{
		[JsonMember("x")]
		public Single X;

		[JsonMember("y")]
		public Single Y;
	}

	public struct VertexDescription
	{
		[JsonMember("x")]
		public Single X;

		[JsonMember("y")]
		public Single Y;

		[JsonMember("u")]
		public Single U;

		[JsonMember("v")]
		public Single V;
	}
}
