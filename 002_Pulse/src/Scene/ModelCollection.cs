/*
 * Holds two fixed-size slot arrays, one for effect models and one for other models, each with a
 * byte bitmask recording which slots were set. Getters return null when a slot's bit is clear or
 * the stored object is not of the requested type. ApplyEffectParams walks the set bits and passes
 * the effect to each model whose interface mask overlaps the effect's. CopyFrom replaces both
 * masks and copies the source's set slots by reference.
 */
using Pulse.Graphics;

namespace Pulse.Scene
{
	public class ModelCollection
	{
		/*
		 * Effects models
		 */
		public const int ColorCorrectionModel = 0;
		public const int MaskModel = 1;
		public const int TextureModel = 2;
		public const int UserEffectModel = 3;

		/*
		 * Models
		 */
		public const int SoundModel = 0;
		/// <summary>
		/// These indices address a separate array from the effect indices, so sharing values with
		/// them causes no clash.
		/// </summary>
		public const int ReferenceModel = 1;
		public const int UserModel = 2;

		private readonly AbstractEffectModel[] _abstractEffectModels;
		private byte _effectModelsMask;

		private readonly object[] _models;
		private byte _modelsMask;

		public static int EffectModelsCount = 4;
		public static int ModelsCount = 3;

		public ModelCollection()
		{
			_abstractEffectModels = new AbstractEffectModel[EffectModelsCount];
			_effectModelsMask = 0;
			_models = new object[ModelsCount];
			_modelsMask = 0;
		}

		public void SetModel(int modelIndex, object model)
		{
			_models[modelIndex] = model;
			// The bit stays set even when the stored model is null; the array access above throws
			// first for an index outside the array.
			_modelsMask |= (byte)(1 << modelIndex);
		}

		public T GetModel<T>(int modelIndex) where T : class
		{
			object model = null;
			var mask = 1 << modelIndex;

			if ((_modelsMask & mask) != 0)
			{
				model = _models[modelIndex];
			}

			// The cast returns null on a type mismatch instead of throwing.
			return model as T;
		}

		public void SetEffectModel(int modelIndex, AbstractEffectModel model)
		{
			_abstractEffectModels[modelIndex] = model;
			_effectModelsMask |= (byte)(1 << modelIndex);
		}

		public T GetEffectModel<T>(int modelIndex) where T : AbstractEffectModel
		{
			AbstractEffectModel model = null;
			var mask = 1 << modelIndex;

			if ((_effectModelsMask & mask) != 0)
			{
				model = _abstractEffectModels[modelIndex];
			}

			return model as T;
		}

		public void ApplyEffectParams(Effect effect)
		{
			var i = 0;

			// The mask shifts right while i tracks the bit position, so the loop ends once no
			// higher bits remain: mask 0b0101 visits slots 0 and 2 and stops after slot 2.
			for (var mask = _effectModelsMask; mask != 0; mask = (byte)(mask >> 1))
			{
				if ((mask & 1) != 0)
				{
					var model = _abstractEffectModels[i];
					// A model is applied only when it shares at least one interface bit with the
					// effect.
					if ((model.InterfacesMask & effect.ImplementedInterfacesMask) != 0)
					{
						model.ApplyParams(effect);
					}
				}
				i++;
			}
		}

		public void CopyFrom(ModelCollection obj)
		{
			// Resetting the masks first leaves the collection empty when the source is null; stale
			// array entries stay in place but are hidden by the cleared bits.
			_effectModelsMask = 0;
			_modelsMask = 0;

			if (obj != null)
			{
				_effectModelsMask = obj._effectModelsMask;
				_modelsMask = obj._modelsMask;

				var i = 0;

				for (var mask = obj._modelsMask; mask != 0; mask = (byte)(mask >> 1))
				{
					if ((mask & 1) != 0)
					{
						_models[i] = obj._models[i];
					}
					i++;
				}

				i = 0;
				for (var mask = obj._effectModelsMask; mask != 0; mask = (byte)(mask >> 1))
				{
					if ((mask & 1) != 0)
					{
						_abstractEffectModels[i] = obj._abstractEffectModels[i];
					}
					i++;
				}
			}
		}
	}
}
