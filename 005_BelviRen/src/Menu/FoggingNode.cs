using System.Runtime.InteropServices;
using Pulse;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Renderers;
using Pulse.Scene;

namespace BelviRen.Menu
{
	/// <summary>
	/// Darkens the whole screen under a popup: a black quad over the projection area, drawn with
	/// the given opacity, from 0 (clear) to 1 (black).
	/// </summary>
	public class FoggingNode : TextureNode
	{
		public FoggingNode(Game game, IContentManager manager, float opacity)
			: base(game, manager)
		{
			var projection = GraphicsDevice.ProjectionState.Description.ParallelProjection;
			TransformModel.Position = new Vector2D(projection.X, projection.Y);
			TextureRenderer.Size = new Size((int)projection.Width, (int)projection.Height);
			TextureRenderer.StretchMode = StretchMode.Fill;
			TransformModel.Color = new Color(0, 0, 0, (byte)(opacity * 255));

			var pixel = GCHandle.Alloc(new byte[] { 255, 255, 255, 255 }, GCHandleType.Pinned);
			try
			{
				TextureRenderer.Texture = GraphicsDevice.CreateTexture<Texture2D>(SurfaceFormat.Rgba8888, 1, 1, true, pixel.AddrOfPinnedObject());
			}
			finally
			{
				pixel.Free();
			}
		}
	}
}
