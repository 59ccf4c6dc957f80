/*
 * Checks JsonDeserializer filling a MeshDescription from parsed JSON dictionaries. Members are
 * matched by JSON key, so "texture" lands in TextureName.
 */
using System.Collections.Generic;
using Pulse.Json;
using Pulse.Resource.CommonJson;
using Pulse.Resource.Mesh;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class JsonTests
	{
		[Fact]
		public void MembersAreFilledByTheirKeysWithNestedArrays()
		{
			var dict = new Dictionary<string, object>
			{
				{ "indices", new object[] { 0, 1, 2 } },
				{ "vertices", new object[] { new Dictionary<string, object> { { "x", 1.5m }, { "y", 2 } } } },
				{ "texture", "car.png" }
			};

			var mesh = JsonDeserializer.Deserialize<MeshDescription>(dict);

			Assert.Equal(new[] { 0, 1, 2 }, mesh.Indices);
			Assert.Equal(1.5f, mesh.Vertices[0].X);
			Assert.Equal(2f, mesh.Vertices[0].Y);
			Assert.Equal("car.png", mesh.TextureName);
			// An absent key for an optional member leaves Frames null.
			Assert.Null(mesh.Frames);
		}

		[Fact]
		public void AMissingRequiredMemberFails()
		{
			var dict = new Dictionary<string, object> { { "indices", new object[0] } };

			// The dictionary lacks "vertices" and "texture", and deserialization throws rather
			// than filling in defaults.
			Assert.Throws<KeyNotFoundException>(() => JsonDeserializer.Deserialize<MeshDescription>(dict));
		}
	}
}
