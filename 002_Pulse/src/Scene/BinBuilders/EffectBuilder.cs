using Pulse.Graphics;

namespace Pulse.Scene.BinBuilders
{
	/// <summary>
	/// Provides methods for effect creation.
	/// </summary>
	public class EffectBuilder
	{
		private readonly EffectRegistrator _effectRegistrator;

		/// <summary>
		/// Initializes a new instance of the <see cref="EffectBuilder"/> class.
		/// </summary>
		/// <param name="effectRegistrator">The effect registrator.</param>
		public EffectBuilder(EffectRegistrator effectRegistrator)
		{
			_effectRegistrator = effectRegistrator;
		}

		/// <summary>
		/// Creates effect by interaces.
		/// </summary>
		/// <param name="interfaces">The array of interface masks.</param>
		/// <returns><see cref="Effect"/></returns>
		public Effect BuildEffect(int[] interfaces)
		{
			// The result is the bitwise OR of the masks of every listed interface, so listing the
			// same index twice changes nothing and an empty array gives a mask of zero.
			int mask = 0;
			for (int i = 0; i < interfaces.Length; i++)
			{
				// Each entry is an index into the lookup table, not a mask itself; an index with
				// no registered interface adds zero, and one at or past the table length throws.
				mask |= EffectInterfaceTypes[interfaces[i]];
			}

			return _effectRegistrator.CreateEffect(mask);
		}

		#region Reflection

		private static readonly int[] EffectInterfaceTypes = CreateEffectTypes();

		private static int[] CreateEffectTypes()
		{
			// Slots not assigned below stay zero, so their indices contribute nothing to the
			// combined mask.
			var ints = new int[Effect.MaxInterfacesCount];

			ints[0x01] = Brightness.InterfaceMask;
			ints[0x06] = ColorModulation.InterfaceMask;
			ints[0x02] = Contrast.InterfaceMask;
			ints[0x04] = Hue.InterfaceMask;
			ints[0x08] = Mask.InterfaceMask;
			ints[0x03] = Saturation.InterfaceMask;
			ints[0x05] = YuvConversion.InterfaceMask;
			ints[0x07] = ColorOffset.InterfaceMask;

			return ints;
		}

		#endregion
	}
}
