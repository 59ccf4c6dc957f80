using Pulse.Graphics;

namespace Pulse.Scene
{
	/// <summary>
	/// Image color model.
	/// </summary>
	public class ColorCorrectionModel
		: AbstractEffectModel
	{
		/// <summary>
		/// Local values set by the user; the world values below combine these with the parent's
		/// world values.
		/// </summary>
		internal float brightness;
		internal float contrast;
		internal float saturation;
		internal float hue;

		internal float worldBrightness;
		internal float worldContrast;
		internal float worldSaturation;
		internal float worldHue;

		internal ColorF colorOffset;
		internal ColorF worldColorOffset;

		/// <summary>
		/// Dirty flag.
		/// </summary>
		public bool Dirty;

		/// <summary>
		/// World Dirty flag.
		/// </summary>
		public bool WorldDirty;

		public ColorCorrectionModel()
			: base(
				BrightnessMask | SaturationMask | ContrastMask | HueMask | ColorOffsetMask)
		{
			brightness = 0;
			// Contrast and saturation are multiplied down the tree, so their neutral value is 1;
			// brightness and hue are added, so theirs is 0.
			contrast = 1;
			saturation = 1;
			hue = 0;

			worldBrightness = 0;
			worldContrast = 1;
			worldSaturation = 1;
			worldHue = 0;

			this.Dirty = true;
		}

		/// <summary>
		/// Builds a root model whose world values equal its local neutral values, with both flags
		/// cleared so children do not recompute because of it.
		/// </summary>
		protected static ColorCorrectionModel CreateIdentityCorrectionModel()
		{
			ColorCorrectionModel model = new ColorCorrectionModel();
			model.CalculateWorldParams();
			model.Dirty = false;
			model.WorldDirty = false;
			return model;
		}

		public override void ApplyParams(Graphics.Effect effect)
		{
			// Each parameter is written only if the effect implements that interface, so the casts
			// below cannot fail on effects lacking it.
			if ((effect.ImplementedInterfacesMask & BrightnessMask) != 0)
			{
				((IBrightness)effect).BrightnessFactor = worldBrightness;
			}

			if ((effect.ImplementedInterfacesMask & ContrastMask) != 0)
			{
				((IContrast)effect).ContrastScale = worldContrast;
			}

			if ((effect.ImplementedInterfacesMask & SaturationMask) != 0)
			{
				((ISaturation)effect).SaturationScale = worldSaturation;
			}

			if ((effect.ImplementedInterfacesMask & HueMask) != 0)
			{
				((IHue)effect).HueAngle = worldHue;
			}

			if ((effect.ImplementedInterfacesMask & ColorOffsetMask) != 0)
			{
				((IColorOffset)effect).Color = worldColorOffset;
			}
		}

		protected static readonly int BrightnessMask = Graphics.Brightness.InterfaceMask;
		protected static readonly int SaturationMask = Graphics.Saturation.InterfaceMask;
		protected static readonly int ContrastMask = Graphics.Contrast.InterfaceMask;
		protected static readonly int HueMask = Graphics.Hue.InterfaceMask;
		protected static readonly int ColorOffsetMask = Graphics.ColorOffset.InterfaceMask;

		/// <summary>
		/// Identity color correction model. WorldParams are calculated before users onload uprocessed state events.
		/// </summary>
		public static readonly ColorCorrectionModel Identity = CreateIdentityCorrectionModel();

		public float Brightness
		{
			get
			{
				return this.brightness;
			}
			set
			{
				brightness = value;
				Dirty = true;
			}
		}

		public float Contrast
		{
			get
			{
				return this.contrast;
			}
			set
			{
				contrast = value;
				Dirty = true;
			}
		}

		public float Saturation
		{
			get
			{
				return this.saturation;
			}
			set
			{
				saturation = value;
				Dirty = true;
			}
		}

		public float Hue
		{
			get
			{
				return this.hue;
			}
			set
			{
				hue = value;
				Dirty = true;
			}
		}

		public ColorF ColorOffset
		{
			get
			{
				return this.colorOffset;
			}
			set
			{
				this.colorOffset = value;
				Dirty = true;
			}
		}

		/// <summary>
		/// Gets the world parameter, which is calculated by the component.
		/// <para>It is used to set effects parameters.</para>
		/// </summary>
		public float WorldBrightness
		{
			get
			{
				return this.worldBrightness;
			}
		}

		/// <summary>
		/// Gets the world parameter, which is calculated by the component.
		/// <para>It is used to set effects parameters.</para>
		/// </summary>
		public float WorldContrast
		{
			get
			{
				return this.worldContrast;
			}
		}

		/// <summary>
		/// Gets the world parameter, which is calculated by the component.
		/// <para>It is used to set effects parameters.</para>
		/// </summary>
		public float WorldSaturation
		{
			get
			{
				return this.worldSaturation;
			}
		}

		/// <summary>
		/// Gets the world parameter, which is calculated by the component.
		/// <para>It is used to set effects parameters.</para>
		/// </summary>
		public float WorldHue
		{
			get
			{
				return this.worldHue;
			}
		}

		/// <summary>
		/// Gets the world parameter, which is calculated by the component.
		/// <para>It is used to set effects parameters.</para>
		/// </summary>
		public ColorF WorldColorOffset
		{
			get
			{
				return this.worldColorOffset;
			}
		}

		/// <summary>
		/// Root form: world values are copied straight from local values, ignoring and not clearing
		/// the dirty flags.
		/// </summary>
		public void CalculateWorldParams()
		{
			this.worldBrightness = this.brightness;
			this.worldContrast = this.contrast;
			this.worldSaturation = this.saturation;
			this.worldHue = this.hue;
			this.worldColorOffset = this.colorOffset;
		}

		public void CalculateWorldParams(ColorCorrectionModel parentModel)
		{
			// A child recomputes when it or any ancestor changed; WorldDirty then passes the
			// change on to its own children, so parents must be processed first.
			WorldDirty = parentModel.WorldDirty || Dirty;

			if (WorldDirty)
			{
				Dirty = false;

				// Brightness and hue add, contrast and saturation multiply; for example a parent
				// contrast of 2 with a child contrast of 0.5 gives a world contrast of 1.
				this.worldBrightness = parentModel.worldBrightness + brightness;
				this.worldContrast = parentModel.worldContrast * contrast;
				this.worldSaturation = parentModel.worldSaturation * saturation;
				this.worldHue = parentModel.worldHue + hue;

				ColorF.Add(ref parentModel.worldColorOffset, ref colorOffset, out worldColorOffset);
			}
		}
	}
}
