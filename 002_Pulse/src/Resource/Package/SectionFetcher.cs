/*
 * Turns a packed binary resource buffer into views grouped by section type. The buffer is a run of
 * sections, and each one starts with an int32 type id and a uint32 payload size. The constructor
 * walks these headers and passes each known type to a fetcher from a static table that
 * MakeFetchers builds once. Every fetcher goes through FetchValue, which reads an element count
 * and points an UnsafeArray at the bytes that follow without reading them. The results go into
 * Sections, indexed by type id, while node, action and parameter-rule fetchers also record the
 * order in which their sections appeared.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pulse.BitmapFont;
using Pulse.Graphics;
using Pulse.Resource.Sprite;
using Pulse.Utils;

namespace Pulse.Resource.Package
{
	/// <summary>
	/// Splits one section buffer into typed arrays; all the parsing happens inside the constructor.
	/// </summary>
	public class SectionFetcher
	{
		/// <summary>
		/// Type ids as they appear in each section header. The numbering has gaps: 0, 10, 15, 16
		/// and 18 have no constant.
		/// </summary>
		public const int Vector2DSection = 1;
		public const int StringSection = 2;
		public const int IntArraySection = 3;
		public const int DataSection = 4;
		public const int PropertySection = 5;
		public const int SpriteFrameSection = 6;
		public const int SpriteSheetSection = 7;
		public const int GlyphFrameSection = 8;
		public const int GlyphMapSection = 9;
		public const int NodeSection = 11;
		public const int ContainerSection = 12;
		public const int IntSection = 13;
		public const int SizeSection = 14;
		public const int BlendSection = 17;
		public const int TextureOutputsSection = 19;
		public const int RectangleSection = 20;
		public const int DiscreteSection = 21;
		public const int LinearInterpolateSection = 22;
		public const int InterpolateSection = 23;
		public const int EmptySection = 24;
		public const int SequenceSection = 25;
		public const int ParallelSection = 26;
		public const int TimedSection = 27;
		public const int RepeatSection = 28;
		public const int ActionConnectionsSection = 29;
		public const int MethodActionSection = 30;
		public const int ColorFSection = 31;
		public const int MethodSection = 32;
		public const int NodeTypeSection = 33;
		public const int StateSection = 34;
		public const int StateBindingSection = 35;
		public const int OnEnterConnectionSection = 36;
		public const int TransitionSection = 37;
		public const int ParameterRuleSection = 38;
		public const int NodeSignalTranslatorSection = 39;
		public const int StateSignalTranslatorSection = 40;
		public const int EffectBindingSection = 41;
		public const int GpuStateBindingSection = 42;
		public const int ParticleEmitterSection = 43;
		public const int ParticleLayerSection = 44;
		public const int ParticlesSection = 45;
		public const int MeshSection = 46;
		public const int MeshVertexSection = 47;
		public const int SkinnedVertexSection = 48;
		public const int BoneVertexSection = 49;
		public const int SkinnedMeshSection = 50;
		public const int ParentModelBindingSection = 51;
		public const int ByteSection = 52;
		public const int PolylineSection = 53;
		public const int ActionBindingSection = 54;
		public const int OnTransitionConnectionSection = 55;
		public const int SceneSection = 56;
		/// <summary>
		/// One past the highest id, so it sizes both Fetchers and Sections and bounds the type
		/// check in the constructor.
		/// </summary>
		public const int MaxSectionCount = 57;

		/// <summary>
		/// Shared by every instance; slot i holds the reader for section type i, or null. The first
		/// argument lets a fetcher write to the instance being built.
		/// </summary>
		private static readonly Func<SectionFetcher, UnsafeBinaryReader, UnsafeArray>[] Fetchers = MakeFetchers();
		/// <summary>
		/// Records NodeSection and ContainerSection ids in the order those sections occur in the
		/// buffer, because Sections keeps only one array per type and loses that order.
		/// </summary>
		public readonly List<int> NodeSectionsOrder = new List<int>(5);
		/// <summary>
		/// Same ordering record for the action section types, from Discrete through MethodAction.
		/// </summary>
		public readonly List<int> ActionSectionsOrder = new List<int>(9);
		/// <summary>
		/// Gets one entry per ParameterRuleSection met.
		/// </summary>
		public readonly List<int> RuleSectionsOrder = new List<int>(1);
		/// <summary>
		/// Indexed by section type id. A slot stays null when its section is absent or has no
		/// fetcher, and when a type occurs twice the later section replaces the earlier one.
		/// </summary>
		public readonly UnsafeArray[] Sections = new UnsafeArray[MaxSectionCount];

		/// <summary>
		/// buffer must start at the first section header and stay valid for as long as Sections is
		/// used, because each UnsafeArray points into it. With a sectionCount of zero nothing is
		/// read.
		/// </summary>
		public unsafe SectionFetcher(byte* buffer, uint sectionCount)
		{
			var reader = new UnsafeBinaryReader(buffer);

			for (int i = 0; i < sectionCount; i++)
			{
				// Each header takes 8 bytes: a signed type id, then the payload length in bytes.
				int type = reader.ReadInt32();
				uint size = reader.ReadUInt32();
				// The position just after the header; the next header is found from here plus
				// size, whatever the fetcher consumed.
				long currentPosition = reader.Position;
				// Negative or too-large ids are skipped instead of indexing out of range.
				if (type >= 0 && type < MaxSectionCount)
				{
					var fetcher = Fetchers[type];
					if (fetcher != null)
						Sections[type] = fetcher(this, reader);
				}
				// Worked case: an IntSection with size 12 holds count 2 and two ints, so the next
				// header starts exactly 12 bytes past the saved position. If a size disagrees with
				// its payload, every later header is misread.
				reader.SetPosition(currentPosition + size, UnsafeBinaryReader.SeekOrigin.Begin);
			}
		}

		/// <summary>
		/// ParticleEmitterSection and slot 0 get no entry, so sections with those ids are skipped.
		/// </summary>
		private static Func<SectionFetcher, UnsafeBinaryReader, UnsafeArray>[] MakeFetchers()
		{
			var fetchers = new Func<SectionFetcher, UnsafeBinaryReader, UnsafeArray>[MaxSectionCount];
			fetchers[Vector2DSection] = (p, r) => { return FetchValue<Vector2D>(r); };
			fetchers[SizeSection] = (p, r) => { return FetchValue<Size>(r); };
			fetchers[IntSection] = (p, r) => { return FetchValue<Int32>(r); };
			fetchers[StringSection] = (p, r) => { return FetchValue<StringData>(r); };
			fetchers[IntArraySection] = (p, r) => { return FetchValue<ArrayData>(r); };
			fetchers[RectangleSection] = (p, r) => { return FetchValue<Rectangle>(r); };
			fetchers[ColorFSection] = (p, r) => { return FetchValue<ColorF>(r); };
			fetchers[DataSection] = (p, r) => { return FetchValue<DataDecription>(r); };
			fetchers[PropertySection] = (p, r) => { return FetchValue<PropertyData>(r); };
			fetchers[MethodSection] = (p, r) => { return FetchValue<MethodData>(r); };
			fetchers[NodeTypeSection] = (p, r) => { return FetchValue<NodeTypeData>(r); };
			fetchers[SpriteSheetSection] = (p, r) => { return FetchValue<SpriteSheetData>(r); };
			fetchers[SpriteFrameSection] = (p, r) => { return FetchValue<SpriteFrameResource>(r); };
			fetchers[GlyphFrameSection] = (p, r) => { return FetchValue<GlyphResource>(r); };
			fetchers[GlyphMapSection] = (p, r) => { return FetchValue<GlyphMapData>(r); };
			fetchers[SceneSection] = (p, r) => { return FetchValue<SceneData>(r); };
			fetchers[BlendSection] = (p, r) => { return FetchValue<BlendData>(r); };
			fetchers[GpuStateBindingSection] = (p, r) => { return FetchValue<GpuStateBindingData>(r); };
			fetchers[EffectBindingSection] = (p, r) => { return FetchValue<EffectBindingData>(r); };
			fetchers[TextureOutputsSection] = (p, r) => { return FetchValue<TextureOutputData>(r); };
			fetchers[ActionConnectionsSection] = (p, r) => { return FetchValue<ActionConnectionData>(r); };
			fetchers[StateBindingSection] = (p, r) => { return FetchValue<StateBindingData>(r); };
			fetchers[OnEnterConnectionSection] = (p, r) => { return FetchValue<OnEnterConnectionData>(r); };
			fetchers[TransitionSection] = (p, r) => { return FetchValue<TransitionData>(r); };
			fetchers[NodeSignalTranslatorSection] = (p, r) => { return FetchValue<SignalEventTranslatorData>(r); };
			// Both signal translator types share one record layout but keep separate Sections
			// slots.
			fetchers[StateSignalTranslatorSection] = (p, r) => { return FetchValue<SignalEventTranslatorData>(r); };
			fetchers[StateSection] = (p, r) => { return FetchValue<StateData>(r); };
			fetchers[ParticleLayerSection] = (p, r) => { return FetchValue<ParticleLayerData>(r); };
			fetchers[ParticlesSection] = (p, r) => { return FetchValue<ParticlesData>(r); };
			fetchers[MeshSection] = (p, r) => { return FetchValue<MeshData>(r); };
			fetchers[MeshVertexSection] = (p, r) => { return FetchValue<MeshVertex>(r); };
			fetchers[SkinnedVertexSection] = (p, r) => { return FetchValue<SkinnedMeshVertex>(r); };
			fetchers[BoneVertexSection] = (p, r) => { return FetchValue<BoneVertex>(r); };
			fetchers[SkinnedMeshSection] = (p, r) => { return FetchValue<SkinnedMeshData>(r); };
			fetchers[ParentModelBindingSection] = (p, r) => { return FetchValue<ParentModelBindingData>(r); };
			fetchers[ByteSection] = (p, r) => { return FetchValue<byte>(r); };
			fetchers[PolylineSection] = (p, r) => { return FetchValue<PolylineData>(r); };
			fetchers[ActionBindingSection] = (p, r) => { return FetchValue<ActionBindingData>(r); };
			fetchers[OnTransitionConnectionSection] = (p, r) => { return FetchValue<OnTransitionConnectionData>(r); };
			// Rule, node and action fetchers append their id before reading, so their list grows
			// by one for each such section, duplicates included.
			fetchers[ParameterRuleSection] = (p, r) => { p.RuleSectionsOrder.Add(ParameterRuleSection); return FetchValue<ParameterRuleData>(r); };
			fetchers[NodeSection] = (p, r) => { p.NodeSectionsOrder.Add(NodeSection); return FetchValue<NodeData>(r); };
			fetchers[ContainerSection] = (p, r) => { p.NodeSectionsOrder.Add(ContainerSection); return FetchValue<ContainerNodeData>(r); };
			fetchers[DiscreteSection] = (p, r) => { p.ActionSectionsOrder.Add(DiscreteSection); return FetchValue<DiscreteActionData>(r); };
			fetchers[LinearInterpolateSection] = (p, r) => { p.ActionSectionsOrder.Add(LinearInterpolateSection); return FetchValue<LinearInterpolateActionData>(r); };
			fetchers[InterpolateSection] = (p, r) => { p.ActionSectionsOrder.Add(InterpolateSection); return FetchValue<InterpolateActionData>(r); };
			// Sequence, Parallel and Empty payloads are exposed as arrays of int.
			fetchers[SequenceSection] = (p, r) => { p.ActionSectionsOrder.Add(SequenceSection); return FetchValue<int>(r); };
			fetchers[ParallelSection] = (p, r) => { p.ActionSectionsOrder.Add(ParallelSection); return FetchValue<int>(r); };
			fetchers[RepeatSection] = (p, r) => { p.ActionSectionsOrder.Add(RepeatSection); return FetchValue<RepeatActionData>(r); };
			fetchers[TimedSection] = (p, r) => { p.ActionSectionsOrder.Add(TimedSection); return FetchValue<TimedActionData>(r); };
			fetchers[EmptySection] = (p, r) => { p.ActionSectionsOrder.Add(EmptySection); return FetchValue<int>(r); };
			fetchers[MethodActionSection] = (p, r) => { p.ActionSectionsOrder.Add(MethodActionSection); return FetchValue<MethodActionData>(r); };

			return fetchers;
		}

		/// <summary>
		/// Uses Marshal.SizeOf for the element size, so the marshalled layout of T must match the
		/// stored records. The reader moves only past the count; the constructor then seeks past
		/// the whole payload.
		/// </summary>
		private static unsafe UnsafeArray FetchValue<T>(UnsafeBinaryReader reader)
		{
			// The count is a number of elements, not bytes: a count of 3 for Vector2D covers 3
			// times SizeOf(Vector2D) bytes.
			int length = reader.ReadInt32();
			return new UnsafeArray
			{
				Pointer = reader.CurrentPointer,
				ElementSize = Marshal.SizeOf(typeof (T)),
				ElementsCount = length
			};
		}
	}
}
