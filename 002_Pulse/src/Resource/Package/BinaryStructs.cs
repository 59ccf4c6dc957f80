/*
 * Defines fixed binary records for a resource package, laid out sequentially with 4-byte packing.
 * Most fields are 32-bit values, and many are indexes or offsets into other tables. Reordering or
 * resizing a field shifts every later offset in its record.
 */
using System;
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	/// <summary>
	/// Eight single-byte fields make BlendData exactly 8 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct BlendData
	{
		public Byte Enable;
		public Byte BlendFunction;
		public Byte BlendAlphaFunction;
		public Byte SourceBlendFactor;
		public Byte SourceAlphaBlendFactor;
		public Byte DestinationBlendFactor;
		public Byte DestinationAlphaBlendFactor;
		public Byte ColorWriteMask;
	}

	/// <summary>
	/// 4 byte chunks
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct FileHeader
	{
		/// <summary>
		/// FourCC, Length and Crc32 make a 12-byte header.
		/// </summary>
		public readonly UInt32 FourCC;
		public readonly UInt32 Length;
		public readonly UInt32 Crc32;
	}

	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct DataDecription
	{
		public readonly UInt32 NameIndex;
		public readonly UInt32 Size;
		public readonly UInt32 Offset;
	}

	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct ArrayData
	{
		public readonly Int32 Count;
		public readonly Int32 Offset;
	}

	/// <summary>
	/// Begins with an embedded NodeData, so its size depends on that struct's layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=4)]
	public struct ContainerNodeData
	{
		public readonly NodeData NodeData;
		public readonly UInt32 ChildrenIndicesIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct EffectBindingData
	{
		public readonly UInt32 EffectIndicesIndex;
		public readonly UInt32 NodeIndex;
	}

	[StructLayout (LayoutKind.Sequential, Pack = 4)]
	public struct DiscreteActionData
	{
		public readonly int ValueType;
		public readonly int ValueIndex;
		public readonly int Duration;
	}

	[StructLayout (LayoutKind.Sequential, Pack = 4)]
	public struct ActionConnectionData
	{
		public readonly UInt32 NodeIndex;
		public readonly UInt32 ActionIndex;
		public readonly UInt32 MemberIndex;
	}

	[StructLayout (LayoutKind.Sequential, Pack = 4)]
	public struct ActionBindingData
	{
		public readonly UInt32 NodeIndex;
		public readonly UInt32 NameIndex;
		public readonly UInt32 ActionIndex;
	}
}
