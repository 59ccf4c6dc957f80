/*
 * Converts a JSON dictionary into a MeshResource. GetMeshResource binds the dictionary to
 * MeshDescription with JsonDeserializer, then copies the vertex and frame descriptions into
 * Vector2D-based arrays. It passes these, together with the texture name, primitive type and index
 * array, to the MeshResource constructor. A null dictionary yields null.
 */
using System.Collections.Generic;
using Pulse.Json;
using Pulse.Graphics;
using Pulse.Resource.CommonJson;
using VertexDescription = Pulse.Resource.CommonJson.VertexDescription;

namespace Pulse.Resource.Mesh
{
	public class MeshDescription
	{
		[JsonMember("texture")] public string TextureName;
		[JsonMember("type")] public PrimitiveType PrimitiveType;

		/// <summary>
		/// Only indices and vertices carry IsRequired; texture, type and frames may be left out of
		/// the JSON.
		/// </summary>
		[JsonMember("indices", IsRequired = true)] public int[] Indices;
		[JsonMember("vertices", IsRequired = true)] public VertexDescription[] Vertices;
		/// <summary>
		/// A jagged array holds one inner array of points per frame. Each inner array is converted
		/// on its own below, so frames may differ in length.
		/// </summary>
		[JsonMember("frames")] public Vector2DDescription[][] Frames;
	}

	public static class MeshJsonProvider
	{
		public static MeshResource GetMeshResource(Dictionary<string, object> dict)
		{
			if (dict != null)
			{
				var desc = JsonDeserializer.Deserialize<MeshDescription>(dict);
				// The output array has exactly as many entries as the description has vertices, in
				// the same order.
				var vertices = new MeshVertex[desc.Vertices.Length];
				for (var i = 0; i < desc.Vertices.Length; i++)
				{
					var d = desc.Vertices[i];
					// Position comes from X and Y, and texture coordinates come from U and V. For
					// example, X 1, Y 2, U 0.5 and V 0 give Position (1, 2) and TextureCoordinates
					// (0.5, 0).
					vertices[i] = new MeshVertex
					{
						Position = new Vector2D(d.X, d.Y),
						TextureCoordinates = new Vector2D(d.U, d.V)
					};
				}
				
				// This stays null when the JSON has no frames, so MeshResource.Frames is null
				// rather than an empty array in that case.
				Vector2D[][] frames = null;
                if (desc.Frames != null)
                {
                    frames = new Vector2D[desc.Frames.Length][];
                    for (var i = 0; i < desc.Frames.Length; i++)
                    {
                        var inFrame = desc.Frames[i];
                        var outFrame = new Vector2D[inFrame.Length];
                        for (var j = 0; j < inFrame.Length; j++)
                        {
                            var v = inFrame[j];
                            outFrame[j] = new Vector2D(v.X, v.Y);
                        }
                        frames[i] = outFrame;
                    }
                }
				
				// The indices array is handed over as the deserialized reference; only vertices
				// and frames are rebuilt here.
				return new MeshResource(desc.TextureName, desc.PrimitiveType, desc.Indices, vertices, frames);
			}
			return null;
		}
	}

	public class MeshResource
	{
		public readonly string TextureName;
		public readonly PrimitiveType PrimitiveType;
		public readonly int[] Indices;
		public readonly MeshVertex[] Vertices;
		public readonly Vector2D[][] Frames;

		public MeshResource (
			string textureName,
			PrimitiveType primitiveType,
			int[] indices,
			MeshVertex[] vertices,
			Vector2D[][] frames)
		{
			TextureName = textureName;
			PrimitiveType = primitiveType;
			Indices = indices;
			Vertices = vertices;
			Frames = frames;
		}
	}
}
