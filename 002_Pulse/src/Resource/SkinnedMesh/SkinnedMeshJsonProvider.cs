using System.Collections.Generic;
using Pulse.Graphics;
using Pulse.Json;
using Pulse.Resource.CommonJson;

namespace Pulse.Resource.SkinnedMesh
{
	/// <summary>
	/// Представляет описание сетки с костями.
	/// </summary>
	public class SkinnedMeshDescription
	{
		/// <summary>
		/// Имя текстуры.
		/// </summary>
		[JsonMember("texture")]
		public string TextureName;

		/// <summary>
		/// Тип примитива.
		/// </summary>
		[JsonMember("type")]
		public PrimitiveType PrimitiveType;

		/// <summary>
		/// Индексный массив.
		/// </summary>
		[JsonMember("indices", IsRequired = true)]
		public int[] Indices;

		/// <summary>
		/// Массив описаний вершин сетки.
		/// </summary>
		[JsonMember("smVertices", IsRequired = true)]
		public SkinnedMeshVertexDescription[] SkinnedMeshVertices;

		/// <summary>
		/// Массив описаний вершин костей.
		/// </summary>
		[JsonMember("bVertices", IsRequired = true)]
		public BoneVertexDescription[] BoneVertices;

		/// <summary>
		/// Массив кадров смещений вершин.
		/// </summary>
		[JsonMember("frames")]
		public Vector2DDescription[][] Frames;
	}

	/// <summary>
	/// Провайдер ресурсов для сеток с костями.
	/// </summary>
	public static class SkinnedMeshJsonProvider
	{
		/// <summary>
		/// Конвертирует файл, представленный в виде структуры данных, в ресурс-сетку.
		/// </summary>
		/// <param name="dict">Cловарь значений JSON-файла.</param>
		/// <returns>Ресурс-сетка.</returns>
		public static SkinnedMeshResource GetSkinnedMeshResource(Dictionary<string, object> dict)
		{
			// A null dictionary gives a null resource instead of an exception.
			if(null == dict)
				return null;

			// Indices, smVertices and bVertices are marked required, and both vertex loops below
			// read .Length from those arrays.
			var sm = JsonDeserializer.Deserialize<SkinnedMeshDescription>(dict);

			var skinnedMeshVertices = new SkinnedMeshVertex[sm.SkinnedMeshVertices.Length];
			for(var i = 0; i < skinnedMeshVertices.Length; i++)
			{
				var vertex = sm.SkinnedMeshVertices[i];
				// Each description is turned into a SkinnedMeshVertex whose texture coordinates
				// are packed from the separate U and V fields.
				skinnedMeshVertices[i] = new SkinnedMeshVertex
				{
					BoneVertexCount = vertex.BoneVertexCount,
					TextureCoordinates = new Vector2D(vertex.U, vertex.V)
				};
			}

			var boneVertices = new BoneVertex[sm.BoneVertices.Length];
			for(var i = 0; i < boneVertices.Length; i++)
			{
				var boneVertex = sm.BoneVertices[i];
				boneVertices[i] = new BoneVertex
				{
					BoneIndex = boneVertex.BoneIndex,
					Position = new Vector2D(boneVertex.X, boneVertex.Y),
					Weight = boneVertex.Weight
				};
			}

			// Frames is optional and stays null when the description has no "frames", so users of
			// the resource must handle null.
			Vector2D[][] frames = null;

			if(null != sm.Frames)
			{
				frames = new Vector2D[sm.Frames.Length][];

				for(var i = 0; i < sm.Frames.Length; i++)
				{
					var vectorDescriptions = sm.Frames[i];
					// Each frame keeps its own length; the shown code does not check that it
					// matches the number of vertices.
					var vectors = new Vector2D[vectorDescriptions.Length];

					for(var j = 0; j < vectorDescriptions.Length; j++)
					{
						var v = vectorDescriptions[j];
						vectors[j] = new Vector2D(v.X, v.Y);
					}

					frames[i] = vectors;
				}
			}

			// Indices is passed on as the same array the deserializer produced.
			return new SkinnedMeshResource(
				sm.TextureName, 
				sm.PrimitiveType, 
				sm.Indices, 
				skinnedMeshVertices, 
				boneVertices, 
				frames);
		}
	}
}
