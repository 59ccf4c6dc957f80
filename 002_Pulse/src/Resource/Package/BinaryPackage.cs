/*
 * Serves named resources out of one binary package stream. The first lookup opens the package and
 * parses its sections. For each of five resource types that has records, it maps every record's
 * name to its record index; later lookups take the index from that map and pass it to the type's
 * reader in Readers. The readers rebuild managed resource objects by following string, int-array
 * and typed-value indices from section to section through a few small helpers. Scenes share one
 * set of node, action, rule and binding arrays built on the first scene read. Only raw files are
 * read back from the stream, and every lookup runs under one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Pulse.BitmapFont;
using Pulse.Graphics;
using Pulse.Graphics.States;
using Pulse.Resource.SceneBin;
using Pulse.Resource.Sprite;

namespace Pulse.Resource.Package
{
	/// <summary>
	/// The engine's binary package (.bip): a PackageFile whose sections (SectionFetcher) describe
	/// the resources, and the raw files (textures, sounds), read from the stream as Streams. In a
	/// record, a name or other string is an entry of StringSection, whose UTF-8 bytes lie in
	/// ByteSection; an "Indices" field is an entry of IntArraySection, Count words of IntSection
	/// from Offset; any other index is an entry of the section of its kind. A value of a property
	/// type lies in that type's section: a bool in ByteSection, and an int, float or Color in a
	/// word of IntSection.
	/// </summary>
	public unsafe class BinaryPackage : Package
	{
		/// <summary>
		/// Keyed by the same five types that Open registers in _entries. ReadResource only calls a
		/// reader after finding the type there, so it always finds one.
		/// </summary>
		private static readonly Dictionary<Type, Func<BinaryPackage, int, object>> Readers =
			new Dictionary<Type, Func<BinaryPackage, int, object>>
			{
				{ typeof(Stream), (p, i) => p.ReadData(i) }, { typeof(SceneResource), (p, i) => p.ReadScene(i) },
				{ typeof(SpriteResource), (p, i) => p.ReadSprite(i) }, { typeof(BitmapFontResource), (p, i) => p.ReadGlyphMap(i) },
				{ typeof(PolylineSheet), (p, i) => p.ReadPolylineSheet(i) }
			};

		private readonly Stream _stream;
		/// <summary>
		/// Only decides whether Dispose closes the stream; reading works the same either way.
		/// </summary>
		private readonly bool _ownsStream;
		/// <summary>
		/// Null until Open has built it; Open returns at once when it is set.
		/// </summary>
		private PackageFile _file;
		private SectionFetcher _fetcher;
		/// <summary>
		/// Maps each resource type to a table from name to record index in that type's section. A
		/// type whose section is empty gets no table at all. The dictionary also serves as the lock
		/// object.
		/// </summary>
		private readonly Dictionary<Type, Dictionary<string, int>> _entries = new Dictionary<Type, Dictionary<string, int>>();
		/// <summary>
		/// The package's node types, nodes, actions and the rest, which every scene indexes.
		/// </summary>
		private SceneResource _sceneParts;

		/// <summary>
		/// The package's sections are read on the first lookup, so a stream that is missing or no
		/// package fails there, where the readers of a package list pass on to the next package;
		/// the raw files are read from the stream when asked for, and the package disposes the
		/// stream when it owns it.
		/// </summary>
		public BinaryPackage(Stream stream, bool ownsStream)
		{
			_stream = stream;
			_ownsStream = ownsStream;
		}

		private void Open()
		{
			if (_file != null)
				return;
			if (_stream == null)
				throw new FileNotFoundException("The package's stream is missing");
			_file = new PackageFile(_stream);
			fixed (byte* buffer = _file.Buffer)
			{
				_fetcher = new SectionFetcher(buffer, _file.SectionsCount);
			}
			// Only these five types become readable by name; every other section is read only as
			// part of them.
			AddEntries(typeof(Stream), SectionFetcher.DataSection);
			AddEntries(typeof(SceneResource), SectionFetcher.SceneSection);
			AddEntries(typeof(SpriteResource), SectionFetcher.SpriteSheetSection);
			AddEntries(typeof(BitmapFontResource), SectionFetcher.GlyphMapSection);
			AddEntries(typeof(PolylineSheet), SectionFetcher.PolylineSection);
		}

		public override object ReadResource(Type type, string name)
		{
			Dictionary<string, int> names;
			int index;
			// One lock guards opening, the name tables, the lazily built scene parts and the
			// stream's seek-and-read, so concurrent lookups run one at a time.
			lock (_entries)
			{
				Open();
				// An unknown type or name gives null instead of throwing.
				if (!_entries.TryGetValue(type, out names) || !names.TryGetValue(name, out index))
					return null;
				return Readers[type](this, index);
			}
		}

		/// <summary>
		/// Null when the package holds nothing of the type.
		/// </summary>
		public override string[] GetEntries(Type type)
		{
			Dictionary<string, int> names;
			lock (_entries)
			{
				Open();
				// Returns a fresh array on each call, in the dictionary's enumeration order, so
				// callers can keep it or change it.
				return _entries.TryGetValue(type, out names) ? new List<string>(names.Keys).ToArray() : null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Only an owned stream is closed here; a stream owned by the caller stays open for the
			// caller to close.
			if (disposing && _ownsStream && _stream != null)
				_stream.Dispose();
		}

		/// <summary>
		/// The records of these sections all begin with their NameIndex.
		/// </summary>
		private void AddEntries(Type type, int section)
		{
			// Records are ElementSize bytes apart, and the first four bytes of each are read as
			// the string index of its name.
			UnsafeArray records = _fetcher.Sections[section];
			if (records.ElementsCount == 0)
				return;
			var names = new Dictionary<string, int>();
			for (int i = 0; i < records.ElementsCount; i++)
				names[ReadString(*(uint*)(records.Pointer + i * records.ElementSize))] = i;
			_entries[type] = names;
		}

		private T Record<T>(int section, long index) where T : unmanaged
		{
			// Indexes from the section's start in units of sizeof(T), so T must match the
			// section's record layout; the section's own ElementSize is not consulted here.
			return ((T*)_fetcher.Sections[section].Pointer)[index];
		}

		private TResult[] ReadAll<T, TResult>(int section, Func<T, TResult> read) where T : unmanaged
		{
			// Index i of the result holds record i of the section, so record indices stay valid as
			// indices into the array built.
			var result = new TResult[_fetcher.Sections[section].ElementsCount];
			for (int i = 0; i < result.Length; i++)
				result[i] = read(Record<T>(section, i));
			return result;
		}

		private string ReadString(uint index)
		{
			var data = Record<StringData>(SectionFetcher.StringSection, index);
			// Offset and Length count bytes into ByteSection, and the bytes are decoded as UTF-8;
			// a Length of 0 gives an empty string.
			return Encoding.UTF8.GetString(_fetcher.Sections[SectionFetcher.ByteSection].Pointer + data.Offset, data.Length);
		}

		private int[] ReadInts(uint index)
		{
			// Reads Count words of IntSection, starting at word Offset; a Count of 0 gives an
			// empty array.
			var data = Record<ArrayData>(SectionFetcher.IntArraySection, index);
			var result = new int[data.Count];
			for (int i = 0; i < result.Length; i++)
				result[i] = Record<int>(SectionFetcher.IntSection, data.Offset + i);
			return result;
		}

		/// <summary>
		/// The records of a section that an "Indices" field lists.
		/// </summary>
		private T[] ReadRecords<T>(int section, uint indicesIndex) where T : unmanaged
		{
			// Takes two hops: the IntArraySection entry lists record indices, then each index is
			// looked up in the target section. Order and duplicates are kept.
			int[] indices = ReadInts(indicesIndex);
			var result = new T[indices.Length];
			for (int i = 0; i < result.Length; i++)
				result[i] = Record<T>(section, indices[i]);
			return result;
		}

		private object ReadValue(int type, int index)
		{
			switch (type)
			{
				case PropertyTypeResource.Bool:
					// Any non-zero byte reads as true.
					return Record<byte>(SectionFetcher.ByteSection, index) != 0;
				case PropertyTypeResource.Int:
					return Record<int>(SectionFetcher.IntSection, index);
				case PropertyTypeResource.Float:
					// The word's bits are taken as a float, not converted from an int. A float
					// shares IntSection with ints and colours.
					return Record<float>(SectionFetcher.IntSection, index);
				case PropertyTypeResource.Vector2D:
					return Record<Vector2D>(SectionFetcher.Vector2DSection, index);
				case PropertyTypeResource.Size:
					return Record<Size>(SectionFetcher.SizeSection, index);
				case PropertyTypeResource.Rectangle:
					return Record<Rectangle>(SectionFetcher.RectangleSection, index);
				case PropertyTypeResource.Color:
					return Record<Color>(SectionFetcher.IntSection, index);
				case PropertyTypeResource.String:
					// Here index is a StringSection entry, not a byte offset.
					return ReadString((uint)index);
				case PropertyTypeResource.ColorF:
					return Record<ColorF>(SectionFetcher.ColorFSection, index);
			}
			// A type code outside the cases throws, which stops the whole read that asked for the
			// value.
			throw new NotSupportedException("Value type " + type);
		}

		/// <summary>
		/// The values at indices, the i-th of type typeAt(i).
		/// </summary>
		private object[] ReadValues(Func<int, int> typeAt, int[] indices)
		{
			var result = new object[indices.Length];
			for (int i = 0; i < result.Length; i++)
				result[i] = ReadValue(typeAt(i), indices[i]);
			return result;
		}

		private Stream ReadData(int index)
		{
			// Offset is relative to BaseDataOffset, the start of the raw files in the stream.
			var data = Record<DataDecription>(SectionFetcher.DataSection, index);
			var bytes = new byte[data.Size];
			_stream.Seek(_file.BaseDataOffset + data.Offset, SeekOrigin.Begin);
			// ReadExactly throws EndOfStreamException if the stream ends before Size bytes are
			// read, so a truncated file is never returned in part.
			_stream.ReadExactly(bytes);
			// The bytes are copied into a new read-only MemoryStream, so reads by the caller never
			// move the package stream, which later lookups seek again.
			return new MemoryStream(bytes, false);
		}

		private SpriteResource ReadSprite(int index)
		{
			var data = Record<SpriteSheetData>(SectionFetcher.SpriteSheetSection, index);
			// Frames are listed through an Indices field into SpriteFrameSection and kept in the
			// listed order.
			return new SpriteResource(ReadString(data.TextureNameIndex),
				ReadRecords<SpriteFrameResource>(SectionFetcher.SpriteFrameSection, data.FramesIndicesIndex));
		}

		/// <summary>
		/// The kernings are pairs of words: the key (first &lt;&lt; 16 | second), then the amount.
		/// </summary>
		private BitmapFontResource ReadGlyphMap(int index)
		{
			var data = Record<GlyphMapData>(SectionFetcher.GlyphMapSection, index);
			int[] pairs = ReadInts(data.KerningsIndicesIndex);
			var kernings = new Dictionary<uint, int>();
			// Pairs are walked two words at a time; an odd trailing word is dropped, and a key
			// seen twice keeps its last amount. Example: the words 4259926 and -2 (first 65,
			// second 86) give key 4259926 with amount -2.
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				kernings[(uint)pairs[i]] = pairs[i + 1];
			return new BitmapFontResource(ReadString(data.TextureNameIndex),
				ReadRecords<GlyphResource>(SectionFetcher.GlyphFrameSection, data.GlyphsIndicesIndex),
				kernings, data.BaseLine, data.LineHeight);
		}

		/// <summary>
		/// Each line is an "Indices" field listing its points in Vector2DSection.
		/// </summary>
		private PolylineSheet ReadPolylineSheet(int index)
		{
			var data = Record<PolylineData>(SectionFetcher.PolylineSection, index);
			// Each entry of lines is itself an IntArraySection index, read again below to get that
			// line's point indices.
			int[] lines = ReadInts(data.LinesIndicesIndex);
			var result = new Graphics.PolylineData[lines.Length];
			for (int l = 0; l < lines.Length; l++)
			{
				Vector2D[] points = ReadRecords<Vector2D>(SectionFetcher.Vector2DSection, (uint)lines[l]);
				// Points keep their listed order, duplicates included.
				result[l] = new Graphics.PolylineData(Array.ConvertAll(points, p => new PolylineDataItem(p)));
			}
			return new PolylineSheet(result);
		}

		/// <summary>
		/// The scene's own index arrays over the package's shared parts.
		/// </summary>
		private SceneResource ReadScene(int index)
		{
			var data = Record<SceneData>(SectionFetcher.SceneSection, index);
			// The shared parts are built once, on the first scene read, and every later scene
			// takes the same arrays. A change to an element of one scene's Nodes is therefore seen
			// by every scene of the package.
			SceneResource parts = _sceneParts ?? (_sceneParts = ReadSceneParts());
			return new SceneResource
			{
				NodeTypes = parts.NodeTypes,
				NodesIndices = ReadInts(data.NodeIndices), Nodes = parts.Nodes,
				OutputsIndices = ReadInts(data.OutputsIndicies), Outputs = parts.Outputs,
				ActionIndices = ReadInts(data.ActionIndicies), Actions = parts.Actions,
				ConnectionIndices = ReadInts(data.ConnectionIndicies), Connections = parts.Connections,
				StatesIndices = ReadInts(data.StatesIndices), States = parts.States,
				RulesIndices = ReadInts(data.RulesIndices), Rules = parts.Rules,
				StateBindingsIndices = ReadInts(data.StatesBindingIndices), StateBindings = parts.StateBindings,
				OnEnterConnectionIndices = ReadInts(data.OnEnterConnectionIndices), OnEnterConnections = parts.OnEnterConnections,
				OnTransitionConnectionIndices = ReadInts(data.OnTransitionConnectionIndices), OnTransitionConnections = parts.OnTransitionConnections,
				ActionBindingIndices = ReadInts(data.ActionBindingIndices), ActionBindings = parts.ActionBindings,
				TransitionIndices = ReadInts(data.TransitionsIndices), Transitions = parts.Transitions,
				NodeSignalTranslatorIndices = ReadInts(data.NodeSignalTranslatorIndices), NodeSignalTranslators = parts.NodeSignalTranslators,
				StateSignalTranslatorIndices = ReadInts(data.StateSignalTranslatorIndices), StateSignalTranslators = parts.StateSignalTranslators,
				BlendIndices = ReadInts(data.BlendIndices), BlendDescriptions = parts.BlendDescriptions,
				BlendBindingIndices = ReadInts(data.GpuStateBindingIndices), GpuStateBindingResources = parts.GpuStateBindingResources,
				EffectBindingIndices = ReadInts(data.EffectBindingIndices), EffectBindingResources = parts.EffectBindingResources
			};
		}

		private SceneResource ReadSceneParts()
		{
			var parts = new SceneResource
			{
				NodeTypes = ReadAll<NodeTypeData, NodeTypeResource>(SectionFetcher.NodeTypeSection, d => new NodeTypeResource
				{
					Type = d.NodeType,
					PropertyTypes = Array.ConvertAll(ReadRecords<PropertyData>(SectionFetcher.PropertySection, d.PropertiesIndicesIndex),
						p => new PropertyTypeResource { Name = ReadString(p.NameIndex), Type = p.ValueType }),
					MethodTypes = Array.ConvertAll(ReadRecords<MethodData>(SectionFetcher.MethodSection, d.MethodsIndicesIndex),
						m => new MethodTypeResource { Name = ReadString(m.NameIndex), ParameterTypes = ReadInts(m.ValueTypesIndices) })
				}),
				Outputs = ReadAll<TextureOutputData, TextureOutputResource>(SectionFetcher.TextureOutputsSection, d => new TextureOutputResource
				{
					TargetRendererNodeIndex = d.TargetRendererNodeIndex, OutputTypes = ReadInts(d.OutputTypeIndices),
					OutputNodeIndices = ReadInts(d.OutputNodeIndices)
				}),
				Connections = ReadAll<ActionConnectionData, ActionConnectionResource>(SectionFetcher.ActionConnectionsSection,
					d => new ActionConnectionResource { NodeIndex = d.NodeIndex, ActionIndex = d.ActionIndex, MemberIndex = d.MemberIndex }),
				States = ReadAll<StateData, StateResource>(SectionFetcher.StateSection,
					d => new StateResource { StateType = d.StateType, Id = ReadString(d.IdIndex), Children = ReadInts(d.ChildrenIndicesIndex) }),
				StateBindings = ReadAll<StateBindingData, StateBindingResource>(SectionFetcher.StateBindingSection,
					d => new StateBindingResource { NodeIndex = d.NodeIndex, StateIndex = d.StateIndex }),
				OnEnterConnections = ReadAll<OnEnterConnectionData, OnEnterConnectionResource>(SectionFetcher.OnEnterConnectionSection,
					d => new OnEnterConnectionResource { StateIndex = d.StateIndex, ActionIndex = d.ActionIndex }),
				OnTransitionConnections = ReadAll<OnTransitionConnectionData, OnTransitionConnectionResource>(SectionFetcher.OnTransitionConnectionSection,
					d => new OnTransitionConnectionResource { TransitionIndex = d.TransitionIndex, ActionIndex = d.ActionIndex }),
				ActionBindings = ReadAll<ActionBindingData, ActionBindingResource>(SectionFetcher.ActionBindingSection,
					d => new ActionBindingResource { NodeIndex = d.NodeIndex, ActionIndex = d.ActionIndex, Name = ReadString(d.NameIndex) }),
				Transitions = ReadAll<TransitionData, TransitionResource>(SectionFetcher.TransitionSection,
					d => new TransitionResource { SourceStateIndex = d.SourceStateIndex, TargetStateIndex = d.TargetStateIndex, RuleIndex = d.RuleIndex }),
				NodeSignalTranslators = ReadAll<SignalEventTranslatorData, SignalEventTranslatorResource>(SectionFetcher.NodeSignalTranslatorSection, ReadTranslator),
				StateSignalTranslators = ReadAll<SignalEventTranslatorData, SignalEventTranslatorResource>(SectionFetcher.StateSignalTranslatorSection, ReadTranslator),
				BlendDescriptions = ReadAll<BlendData, BlendDescription>(SectionFetcher.BlendSection, d => new BlendDescription
				{
					Enable = d.Enable != 0, BlendFunction = (BlendFunction)d.BlendFunction, BlendAlphaFunction = (BlendFunction)d.BlendAlphaFunction,
					SourceBlendFactor = (BlendFactor)d.SourceBlendFactor, SourceAlphaBlendFactor = (BlendFactor)d.SourceAlphaBlendFactor,
					DestinationBlendFactor = (BlendFactor)d.DestinationBlendFactor,
					DestinationAlphaBlendFactor = (BlendFactor)d.DestinationAlphaBlendFactor, ColorWriteMask = (ColorWriteMask)d.ColorWriteMask
				}),
				GpuStateBindingResources = ReadAll<GpuStateBindingData, GpuStateBindingResource>(SectionFetcher.GpuStateBindingSection,
					d => new GpuStateBindingResource { StateIndex = d.StateIndex, NodeIndex = d.NodeIndex }),
				EffectBindingResources = ReadAll<EffectBindingData, EffectBindingResource>(SectionFetcher.EffectBindingSection,
					d => new EffectBindingResource { Effects = ReadInts(d.EffectIndicesIndex), NodeIndex = d.NodeIndex })
			};
			// Runs after the initializer because a node's value types come from parts.NodeTypes;
			// ReadActions takes nothing from the parts.
			parts.Nodes = ReadNodes(parts.NodeTypes);
			parts.Actions = ReadActions();
			// Rules from all rule sections are joined in RuleSectionsOrder, so a rule's index is
			// its position across the joined sections. With 3 records in the first section, record
			// 0 of the second is rule 3. Every record is read as ParameterRuleData.
			var rules = new List<RuleResource>();
			foreach (int section in _fetcher.RuleSectionsOrder)
				rules.AddRange(ReadAll<ParameterRuleData, RuleResource>(section, d =>
				{
					// Value i of the parameters is read with type types[i].
					int[] types = ReadInts(d.ParameterTypesIndices);
					return new ParameterRuleResource
					{
						RuleType = d.RuleData.RuleType, ParameterTypes = types,
						Parameters = ReadValues(i => types[i], ReadInts(d.ParameterIndices)), Comparers = ReadInts(d.ComparersIndices)
					};
				}));
			parts.Rules = rules.ToArray();
			return parts;
		}

		private SignalEventTranslatorResource ReadTranslator(SignalEventTranslatorData d)
		{
			return new SignalEventTranslatorResource
			{
				SourceIndex = d.SourceIndex, SignalName = ReadString(d.SignalNameIndex), ParameterTypes = ReadInts(d.ParameterTypesIndices),
				TargetStates = ReadInts(d.TargetStatesIndices), TargetRules = ReadInts(d.TargetRulesIndices)
			};
		}

		/// <summary>
		/// The node sections in the order the package holds them; a plain node is a container
		/// without children, as NodeBuilder takes every node as a container.
		/// </summary>
		private NodeResource[] ReadNodes(NodeTypeResource[] nodeTypes)
		{
			// Nodes of all node sections are joined in NodeSectionsOrder, so a node index counts
			// across sections the way a rule index does.
			var nodes = new List<NodeResource>();
			foreach (int section in _fetcher.NodeSectionsOrder)
			{
				if (section == SectionFetcher.NodeSection)
					nodes.AddRange(ReadAll<NodeData, NodeResource>(section, d => ReadNode(nodeTypes, d, new int[0])));
				else
					nodes.AddRange(ReadAll<ContainerNodeData, NodeResource>(section,
						d => ReadNode(nodeTypes, d.NodeData, ReadInts(d.ChildrenIndicesIndex))));
			}
			return nodes.ToArray();
		}

		/// <summary>
		/// Each value has the type of the node type's property at the same position.
		/// </summary>
		private ContainerResource ReadNode(NodeTypeResource[] nodeTypes, NodeData data, int[] children)
		{
			NodeTypeResource nodeType = nodeTypes[data.NodeTypeIndex];
			// Example: properties [2, 0] read value 0 with the type of property 2 and value 1 with
			// the type of property 0.
			int[] properties = ReadInts(data.PropertiesIndicesIndex);
			return new ContainerResource
			{
				NodeType = nodeType, PropertiesIndices = properties, Children = children,
				PropertiesValue = ReadValues(i => nodeType.PropertyTypes[properties[i]].Type, ReadInts(data.ValuesIndicesIndex))
			};
		}

		/// <summary>
		/// The action sections in the order the package holds them. A sequence or parallel record
		/// is the "Indices" of its children, an empty one its duration.
		/// </summary>
		private ActionResource[] ReadActions()
		{
			var actions = new List<ActionResource>();
			// Actions of all action sections are joined in ActionSectionsOrder, so an action index
			// counts across them.
			foreach (int section in _fetcher.ActionSectionsOrder)
			{
				switch (section)
				{
					case SectionFetcher.DiscreteSection:
						// A discrete action's single value is read with its own ValueType.
						actions.AddRange(ReadAll<DiscreteActionData, ActionResource>(section, d => new DiscreteActionResource
						{
							ActionType = ActionResource.DiscreteAction, ValueType = d.ValueType,
							Value = ReadValue(d.ValueType, d.ValueIndex), Duration = d.Duration
						}));
						break;
					case SectionFetcher.LinearInterpolateSection:
						actions.AddRange(ReadAll<LinearInterpolateActionData, ActionResource>(section,
							d => ReadInterpolate(new LinearInterpolateActionResource(), ActionResource.LinearInterpolateAction, d)));
						break;
					case SectionFetcher.InterpolateSection:
						actions.AddRange(ReadAll<InterpolateActionData, ActionResource>(section, d =>
						{
							// The shared linear part is read first, from the record's
							// InterpolateData.
							var action = ReadInterpolate(new InterpolateActionResource(), ActionResource.InterpolateAction, d.InterpolateData);
							action.InterpolateType = d.InterpolateType;
							// Every control point has the action's own value type, which
							// ReadInterpolate has already set.
							action.ControlPoints = ReadValues(i => action.ValueType, ReadInts(d.ControlPointsIndicesIndex));
							action.TimeFunctionType = d.TimeFunctionType;
							// The listed indices address words of IntSection, read as floats, not
							// ints.
							action.TimeFunctionParameters = Array.ConvertAll(ReadInts(d.TimeFunctionParametersIndicesIndex),
								i => Record<float>(SectionFetcher.IntSection, i));
							return action;
						}));
						break;
					case SectionFetcher.SequenceSection:
					case SectionFetcher.ParallelSection:
						// Both sections share the reading below; only the action type tells them
						// apart.
						int type = section == SectionFetcher.SequenceSection ? ActionResource.SequenceAction : ActionResource.ParallelAction;
						actions.AddRange(ReadAll<uint, ActionResource>(section,
							d => new ActionContainerResource { ActionType = type, Children = ReadInts(d) }));
						break;
					case SectionFetcher.EmptySection:
						// Each empty record is one int, taken whole as the duration.
						actions.AddRange(ReadAll<int, ActionResource>(section,
							d => new EmptyActionResource { ActionType = ActionResource.EmptyAction, Duration = d }));
						break;
					case SectionFetcher.TimedSection:
						actions.AddRange(ReadAll<TimedActionData, ActionResource>(section, d => new TimedActionResource
						{
							ActionType = ActionResource.TimedAction, Duration = d.Duration, ChildIndex = d.ChildIndex
						}));
						break;
					case SectionFetcher.RepeatSection:
						actions.AddRange(ReadAll<RepeatActionData, ActionResource>(section, d => new RepeatActionResource
						{
							ActionType = ActionResource.RepeatAction, Iterations = d.Iterations, ChildIndex = d.ChildIndex
						}));
						break;
					case SectionFetcher.MethodActionSection:
						actions.AddRange(ReadAll<MethodActionData, ActionResource>(section, d =>
						{
							// Value i of the parameters takes type types[i], as for rules.
							int[] types = ReadInts(d.ValueTypesIndices);
							return new MethodActionResource
							{
								ActionType = ActionResource.MethodAction, DoOnInterrupt = d.DoOnInterrupt != 0, ParameterTypes = types,
								Parameters = ReadValues(i => types[i], ReadInts(d.ValuesIndices))
							};
						}));
						break;
				}
			}
			return actions.ToArray();
		}

		/// <summary>
		/// Generic so that InterpolateActionResource can reuse the linear fields and come back
		/// typed for its own fields. The start and end values are read with the record's ValueType.
		/// </summary>
		private T ReadInterpolate<T>(T action, int actionType, LinearInterpolateActionData d) where T : LinearInterpolateActionResource
		{
			action.ActionType = actionType;
			action.ValueType = d.ValueType;
			action.StartValue = ReadValue(d.ValueType, d.StartValueIndex);
			action.EndValue = ReadValue(d.ValueType, d.EndValueIndex);
			action.Duration = d.Duration;
			return action;
		}
	}
}
