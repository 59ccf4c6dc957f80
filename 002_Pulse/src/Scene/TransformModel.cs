/*
 * Holds a node's local position, origin, scale, skew, color and time scale, and derives world
 * values from them. Setters OR category bits into Dirty. The parent-aware CalculateWorldParams
 * merges its own bits with the parent's WorldDirty, recomputes only the flagged categories and
 * leaves that union in WorldDirty for children to read. A parent must therefore be calculated
 * before its children. The parameterless overload treats the model as a root and copies local
 * values straight to world.
 */
using Pulse;

namespace Pulse.Scene
{
	/// <summary>
	/// Transformation model.
	/// </summary>
	public class TransformModel
	{
		internal Vector2D position;
		internal Vector2D origin;
		internal Vector2D scale;
		internal Vector2D skew;
		internal Color color;
		internal float timeScale;

		/// <summary>
		/// Cached local skew-and-scale matrix, rebuilt only when the Transform bit is set.
		/// </summary>
		internal Matrix2D transform;
		internal Matrix2D worldTransform;
		internal Vector2D worldPosition;
		internal Color worldColor;
		internal float worldTimeScale;

		/// <summary>
		/// Dirty flags.
		/// </summary>
		public byte Dirty;

		/// <summary>
		/// World Dirty flags.
		/// </summary>
		public byte WorldDirty;

		/// <summary>
		/// Identity transformation model. WorldParams are calculated before users onload uprocessed state events.
		/// </summary>
		public static readonly TransformModel Identity = CreateIdentityModel();

		public TransformModel()
		{
			color = Color.White;
			scale = Vector2D.One;
			timeScale = 1.0f;

			// Setting every bit makes the first calculation build the local matrix and all world
			// values.
			Dirty = DirtyFlags.All;
		}

		protected static TransformModel CreateIdentityModel()
		{
			var model = new TransformModel();
			// The parameterless calculation does not clear the flags, so they are cleared here;
			// children that use Identity as a parent then recompute only for their own changes.
			model.CalculateWorldParams();
			model.Dirty = DirtyFlags.None;
			model.WorldDirty = DirtyFlags.None;
			return model;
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
				// A position or origin change sets only General, so world position and matrix are
				// recomputed without rebuilding the local matrix.
				this.Dirty |= DirtyFlags.General;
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
				this.Dirty |= DirtyFlags.General;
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
				// Transform rebuilds the local matrix, and in the parent-aware calculation it also
				// raises General.
				this.Dirty |= DirtyFlags.Transform;
			}
		}

		public Color Color
		{
			get
			{
				return this.color;
			}
			set
			{
				this.color = value;
				this.Dirty |= DirtyFlags.Color;
			}
		}

		public float TimeScale
		{
			get
			{
				return this.timeScale;
			}
			set
			{
				this.timeScale = value;
				this.Dirty |= DirtyFlags.TimeScale;
			}
		}

		public float Angle
		{
			get
			{
				// Returns the angle only for uniform skew: skew (30,30) gives 30, while (30,10)
				// gives 0.
				return this.skew.X == this.skew.Y ? this.skew.X : 0.0f;
			}
			set
			{
				this.skew.X = value;
				this.skew.Y = value;
				this.Dirty |= DirtyFlags.Transform;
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
				this.Dirty |= DirtyFlags.Transform;
			}
		}

		public Matrix2D Transform
		{
			get
			{
				return this.transform;
			}
		}

		public Matrix2D WorldTransform
		{
			get
			{
				return worldTransform;
			}
		}

		public Vector2D WorldPosition
		{
			get
			{
				return worldPosition;
			}
		}

		public Color WorldColor
		{
			get
			{
				return worldColor;
			}
		}

		public float WorldTimeScale
		{
			get
			{
				return worldTimeScale;
			}
		}

		/// <summary>
		/// Root version: it rebuilds the local matrix if flagged and copies local values unchanged,
		/// leaving Dirty and WorldDirty untouched.
		/// </summary>
		public void CalculateWorldParams()
		{
			if ((Dirty & DirtyFlags.Transform) != 0)
			{
				Matrix2D.CreateSkew(MathHelper.ToRadians(skew.X), MathHelper.ToRadians(skew.Y), out transform);
				Matrix2D.Scale(ref transform, ref scale);
			}
			this.worldPosition = this.position;
			this.worldColor = this.color;
			this.worldTransform = this.transform;
			this.worldTimeScale = this.timeScale;
		}

		public void CalculateWorldParams(TransformModel parentModel)
		{
			// Example: own Dirty Color (0x4) with parent WorldDirty General (0x1) gives 0x5, so
			// color and position/matrix are recomputed while the local matrix is kept.
			WorldDirty = (byte)(Dirty | parentModel.WorldDirty);

			if (WorldDirty != DirtyFlags.None)
			{
				// Tests own Dirty, not WorldDirty, because a parent change never alters this
				// node's local matrix.
				if ((Dirty & DirtyFlags.Transform) != 0)
				{
					Matrix2D.CreateSkew(MathHelper.ToRadians(skew.X), MathHelper.ToRadians(skew.Y), out transform);
					Matrix2D.Scale(ref transform, ref scale);

					//Flag matrix recalculation
					WorldDirty |= DirtyFlags.General;
				}

				//Multiply colors
				if ((WorldDirty & DirtyFlags.Color) != 0)
				{
					Color.Multiply(ref color, ref parentModel.worldColor, out worldColor);
				}

				//Transform points
				if ((WorldDirty & DirtyFlags.General) != 0)
				{
					// World position is the parent world transform applied to position minus the
					// parent's local origin, plus the parent world position: position (10,0), zero
					// origin, parent scale 2, parent at (5,5) gives (25,5).
					Vector2D.Subtract(ref position, ref parentModel.origin, out worldPosition);
					Matrix2D.Multiply(ref parentModel.worldTransform, ref worldPosition, out worldPosition);
					Vector2D.Add(ref worldPosition, ref parentModel.worldPosition, out worldPosition);

					//Multiply matrices
					Matrix2D.Multiply(ref parentModel.worldTransform, ref transform, out worldTransform);
				}

				// Recomputed whenever any bit is set; child 0.5 under parent world 2 gives 1.
				worldTimeScale = timeScale * parentModel.worldTimeScale;

				// Only Dirty is cleared; WorldDirty keeps this pass's union for the children
				// calculated after this node.
				Dirty = DirtyFlags.None;
			}
		}

		/// <summary>
		/// Bits are combined with OR; All equals 0x0F.
		/// </summary>
		public static class DirtyFlags
		{
			public static byte None = 0x0;
			public static byte General = 0x1;
			public static byte Transform = 0x2;
			public static byte Color = 0x4;
			public static byte TimeScale = 0x8;
			public static byte All = (byte)(General | Transform | Color | TimeScale);
		}
	}
}
