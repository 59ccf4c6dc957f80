/*
 * Converts a JSON dictionary into a PolylineSheet. GetPolylineSheet deserializes a
 * PolylineSheetDescription and passes its lines down a chain of helpers. Each line becomes a
 * PolylineData and each point a PolylineDataItem made of a Vector2D position and a Color. Order is
 * preserved at both levels. A null dictionary yields null.
 */
using System.Collections.Generic;
using Pulse.Json;
using Pulse.Resource.CommonJson;
using Pulse.Graphics;

namespace Pulse.Resource.Polyline
{
	public class PolylineDataDescription
	{
		[JsonMember("points")] public PolylineItemDescription[] Points;
	}

	public class PolylineItemDescription
	{
		[JsonMember("point")] public PointDescription Point;
		[JsonMember("color")] public ColorDescription Color;
		
		/// <summary>
		/// A new item starts with all four color channels at 255 rather than 0.
		/// </summary>
		public PolylineItemDescription()
		{
			Color.R = 255;
			Color.G = 255;
			Color.B = 255;
			Color.A = 255;
		}
	}

	public class PolylineSheetDescription
	{
		[JsonMember("lines")] public PolylineDataDescription[] Lines;
	}

	public static class PolylineSheetJsonProvider
	{
		/// <summary>
		/// Produces exactly one PolylineData per line description, at the same index.
		/// </summary>
		private static Graphics.PolylineData[] PolylineDataArrayFromDescription(PolylineDataDescription[] descs)
		{
			var length = descs.Length;
			var target = new Graphics.PolylineData[length];
			for (int i = 0; i < length; i++)
				target[i] = DataFromDescription(descs[i]);
			
			return target;
		}
		
		private static Graphics.PolylineData DataFromDescription(PolylineDataDescription desc)
		{
			var length = desc.Points.Length;
			var targetDataItems = new PolylineDataItem[length];
			for (int i = 0; i < length; i++)
				targetDataItems[i] = DataItemFromDescription(desc.Points[i]);
			
			return new Graphics.PolylineData(targetDataItems);
		}
		
		/// <summary>
		/// The point's X and Y are cast to float for the Vector2D. The color channels pass straight
		/// into Color.
		/// </summary>
		private static PolylineDataItem DataItemFromDescription(PolylineItemDescription desc)
		{
			var position = new Vector2D((float)desc.Point.X, (float)desc.Point.Y);
			var color = new Color(desc.Color.R, desc.Color.G, desc.Color.B, desc.Color.A);
			return new PolylineDataItem(position, color);
		}

		/// <summary>
		/// For example, a sheet with two lines of 3 and 4 points gives a PolylineSheet holding two
		/// PolylineData of 3 and 4 items.
		/// </summary>
		public static PolylineSheet GetPolylineSheet(Dictionary<string, object> dict)
		{
			if (dict != null)
			{
				var desc = JsonDeserializer.Deserialize<PolylineSheetDescription>(dict);
				return new Graphics.PolylineSheet(PolylineDataArrayFromDescription(desc.Lines));
			}
			return null;
		}
	}
}
