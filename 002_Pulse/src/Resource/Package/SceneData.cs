/*
 * Eighteen uint fields, 72 bytes in fixed order: a name index followed by seventeen index fields,
 * one for each kind of scene table. Field order is byte order, so reordering or inserting a field
 * shifts every later value read from the same bytes.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct SceneData
	{
		public readonly uint NameIndex;

		public readonly uint NodeIndices;

		public readonly uint OutputsIndicies;

		public readonly uint ActionIndicies;

		public readonly uint ConnectionIndicies;

		public readonly uint NodeSignalTranslatorIndices;

		public readonly uint StateSignalTranslatorIndices;

		public readonly uint RulesIndices;

		public readonly uint StatesIndices;

		public readonly uint StatesBindingIndices;

		public readonly uint OnEnterConnectionIndices;

		public readonly uint TransitionsIndices;

		public readonly uint BlendIndices;

		public readonly uint GpuStateBindingIndices;

		public readonly uint EffectBindingIndices;

		public readonly uint ParentModelBindingIndices;

		public readonly uint ActionBindingIndices;

		public readonly uint OnTransitionConnectionIndices;
	}
}
