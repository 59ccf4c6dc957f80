using Pulse.Graphics;

namespace Pulse.Resource.SkinnedMesh
{
	/// <summary>
	/// Контейнер ресурса сетки с костями.
	/// </summary>
	public class SkinnedMeshResource
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="textureName">Имя текстуры.</param>
		/// <param name="primitiveType">Тип примитива.</param>
		/// <param name="indices">Индексный массив.</param>
		/// <param name="skinnedMeshVertices">Массив ресурсов вершин сетки.</param>
		/// <param name="boneVertices">Массив ресурсов вершин костей.</param>
		/// <param name="frames">Массив массивов смещений вершин.</param>
		public SkinnedMeshResource(
			string textureName,
			PrimitiveType primitiveType,
			int[] indices,
			SkinnedMeshVertex[] skinnedMeshVertices,
			BoneVertex[] boneVertices,
			Vector2D[][] frames
		) {
			// Arrays are kept by reference; Frames may be null when the source had no frames.
			TextureName = textureName;
			PrimitiveType = primitiveType;
			Indices = indices;
			SkinnedMeshVertices = skinnedMeshVertices;
			BoneVertices = boneVertices;
			Frames = frames;
		}

		/// <summary>
		/// Имя текстуры.
		/// </summary>
		public readonly string TextureName;

		/// <summary>
		/// Тип примитива.
		/// </summary>
		public readonly PrimitiveType PrimitiveType;

		/// <summary>
		/// Индексный массив.
		/// </summary>
		public readonly int[] Indices;

		/// <summary>
		/// Массив ресурсов вершин сетки.
		/// </summary>
		public readonly SkinnedMeshVertex[] SkinnedMeshVertices;

		/// <summary>
		/// Массив ресурсов вершин костей.
		/// </summary>
		public readonly BoneVertex[] BoneVertices;

		/// <summary>
		/// Массив массивов смещений вершин.
		/// </summary>
		public readonly Vector2D[][] Frames;
	}
}
