using Pulse;
using Pulse.Graphics;
using Pulse.Renderers;

namespace Pulse.Scene
{
	/// <summary>
	/// Effect model for a texture mask, placed in the parent's transform space like a child node.
	/// </summary>
	public class MaskModel
		: AbstractEffectModel
	{
		internal Vector2D position;
		internal Vector2D origin;
		internal Vector2D scale;
		internal Vector2D skew;
		internal Vector2D worldPosition;
		internal Matrix2D worldTransform;

		#region Fields

		/// <summary>
		/// Dirty flag.
		/// </summary>
		public bool Dirty;

		/// <summary>
		/// Texture is used as map for target texture.
		/// The map defines an alpha (first channel) mask for the texture.
		/// </summary>
		public Texture2D MaskTexture;

		/// <summary>
		/// Defines a rectangle on the target texture where mask will be applied.
		/// </summary>
		public Rectangle SourceFrame;

		/// <summary>
		/// The size of the mask on the target texture.
		/// Applicable only if StretchMode is not the default mode.
		/// </summary>
		public Size Size;

		/// <summary>
		/// Invert mask.
		/// </summary>
		public bool Invert;

		public StretchMode StretchMode;
		#endregion

		protected static readonly int Mask = Effect.GetInterfaceMask<IMask>();

		public MaskModel()
			: base(Mask)
		{
			// Scale starts at one so a fresh mask is not collapsed to zero size.
			scale = Vector2D.One;
			Dirty = true;
		}

		public override void ApplyParams(Effect effect)
		{
			IMask mask = (IMask)effect;
			mask.Texture = MaskTexture;
			mask.Position = worldPosition;
			mask.Origin = origin;
			mask.Transform = worldTransform;
			mask.SourceFrame = SourceFrame;
			mask.Invert = Invert;

			// With the default stretch mode the mask size is the source frame size and the Size
			// field is ignored.
			mask.Size = StretchMode == default(StretchMode) ?
				new Size(SourceFrame.Width, SourceFrame.Height) :
				Size;
		}

		public Vector2D Position
		{
			get
			{
				return this.position;
			}
			set
			{
				this.position = value;
				this.Dirty = true;
			}
		}

		public Vector2D Origin
		{
			get
			{
				return this.origin;
			}
			set
			{
				this.origin = value;
				this.Dirty = true;
			}
		}

		public Vector2D Scale
		{
			get
			{
				return this.scale;
			}
			set
			{
				this.scale = value;
				this.Dirty = true;
			}
		}

		public float Angle
		{
			get
			{
				// Reports an angle only while both skew components agree; otherwise 0 is returned
				// even though the mask is skewed.
				return this.skew.X == this.skew.Y ? this.skew.X : 0.0f;
			}
			set
			{
				this.skew.X = value;
				this.skew.Y = value;
				this.Dirty = true;
			}
		}

		public Vector2D Skew
		{
			get
			{
				return this.skew;
			}
			set
			{
				this.skew = value;
				this.Dirty = true;
			}
		}

		public Vector2D WorldPosition
		{
			get
			{
				return worldPosition;
			}
		}

		public Matrix2D WorldTransform
		{
			get
			{
				return this.worldTransform;
			}
		}

		public void CalculateWorldParams(TransformModel parentModel)
		{
			// Recomputes when the mask changed or the parent transform changed in any way.
			if (Dirty || parentModel.WorldDirty != TransformModel.DirtyFlags.None)
			{
				Dirty = false;
				// Local matrix is skew (degrees converted to radians) followed by scale.
				Matrix2D.CreateSkew(MathHelper.ToRadians(skew.X), MathHelper.ToRadians(skew.Y), out worldTransform);
				Matrix2D.Scale(ref worldTransform, ref scale);

				// Position is taken relative to the parent's origin, rotated and scaled by the
				// parent's world matrix, then offset by the parent's world position.
				Vector2D.Subtract(ref position, ref parentModel.origin, out worldPosition);
				Matrix2D parentWorldTransformMatrix = parentModel.worldTransform;
				Matrix2D.Multiply(ref parentWorldTransformMatrix, ref worldPosition, out worldPosition);
				Vector2D.Add(ref worldPosition, ref parentModel.worldPosition, out worldPosition);

				Matrix2D.Multiply(ref parentWorldTransformMatrix, ref worldTransform, out worldTransform);
			}
		}
	}
}
