using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Renderers;
using Pulse.Text;
using Pulse.Utils;

namespace Pulse.Scene
{
	/// <summary>
	/// A node that as the name sais it renders a text-line
	/// </summary>
	public class TextRendererNode : Node
	{
		/// <summary>
		/// The <see cref="Pulse.Utils.EditedLine"/> holding the text and passing to to <see cref="TextLineRenderer"/>
		/// </summary>
		public readonly EditedLine EditedLine;

		/// <summary>
		/// The text line renderer
		/// </summary>
		public readonly TextLineRenderer TextLineRenderer;

		/// <summary>
		/// The render context
		/// </summary>
		public readonly GlyphMapRenderContext RenderContext;

		/// <summary>
		/// The property map for this node type
		/// </summary>
		public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		/// <summary>
		/// Create a new TextRendererNode
		/// </summary>
		/// <param name="game">the game</param>
		/// <param name="manager">Content manager</param>
		protected TextRendererNode(Game game, IContentManager manager)
			: base(game, manager)
		{
			// The line, context and renderer are created here so every instance owns its own; the
			// renderer must be built after the context it draws with.
			EditedLine = new EditedLine();
			RenderContext = new GlyphMapRenderContext();
			// Text only reaches the renderer through the FormatedTextChanged binding below, so
			// setting renderer text directly is overwritten on the next edit.
			TextLineRenderer = new TextLineRenderer(RenderContext);

			// Bind edited line to text renderer
			EditedLine.FormatedTextChanged += t => TextLineRenderer.Text = t;
		}

		/// <summary>
		/// Get node type specific property map
		/// </summary>
		/// <returns>The node type specific property map</returns>
		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		/// <summary>
		/// Register node type specific properties
		/// </summary>
		/// <param name="map">The property map to register properties into</param>
		/// <returns>The property map after registration</returns>
		protected static PropertyMap RegisterProperties(PropertyMap map)
		{
			// Each entry pairs a setter and getter so scene data can read and write the renderer
			// without knowing its type.
			map.Register<TextRendererNode, int>("Spacing", (o, v) => o.TextLineRenderer.Spacing = v, o => o.TextLineRenderer.Spacing);
			map.Register<TextRendererNode, bool>("Clip", (o, v) => o.TextLineRenderer.Clip = v, o => o.TextLineRenderer.Clip);
			map.Register<TextRendererNode, bool>("UseKerning", (o, v) => o.TextLineRenderer.UseKerning = v, o => o.TextLineRenderer.UseKerning);
			map.Register<TextRendererNode, bool>("UseAdvance", (o, v) => o.TextLineRenderer.UseAdvance = v, o => o.TextLineRenderer.UseAdvance);
			map.Register<TextRendererNode, StretchMode>("StretchMode", (o, v) => o.TextLineRenderer.StretchMode = v, o => o.TextLineRenderer.StretchMode);
			// StretchDirection defaults to Both, unlike the other enum properties registered
			// without a default.
			map.Register<TextRendererNode, StretchDirection>("StretchDirection", (o, v) => o.TextLineRenderer.StretchDirection = v, o => o.TextLineRenderer.StretchDirection, StretchDirection.Both);
			map.Register<TextRendererNode, HAlignment>("HAlignment", (o, v) => o.TextLineRenderer.HorizontalAlignment = v, o => o.TextLineRenderer.HorizontalAlignment);
			map.Register<TextRendererNode, VAlignment>("VAlignment", (o, v) => o.TextLineRenderer.VerticalAlignment = v, o => o.TextLineRenderer.VerticalAlignment);
			// Text, Num and Format all feed the EditedLine, which raises FormatedTextChanged and
			// pushes the result to the renderer.
			map.Register<TextRendererNode, string>("Text", (o, v) => o.EditedLine.Text = v, o => o.EditedLine.Text);
			map.Register<TextRendererNode, int>("Num", (o, v) => o.EditedLine.Number = v, o => o.EditedLine.Number);
			// Format defaults to "{0}", so a Num of 42 with no format given shows as "42".
			map.Register<TextRendererNode, string>("Format", (o, v) => o.EditedLine.Format = v, o => o.EditedLine.Format, "{0}");
            map.Register<TextRendererNode, Size>("Size", (o, v) => o.TextLineRenderer.Size = v, o => o.TextLineRenderer.Size);

			// The "2" variants expose the same enum properties as plain ints for data that stores
			// them numerically; the int is cast straight to the enum, so a value outside its
			// defined members is passed through unchecked.
			map.Register<TextRendererNode, int>("HAlignment2",
				(o, v) => o.TextLineRenderer.HorizontalAlignment = (HAlignment)v,
				o => (int)o.TextLineRenderer.HorizontalAlignment,
				0);
			map.Register<TextRendererNode, int>("VAlignment2",
				(o, v) => o.TextLineRenderer.VerticalAlignment = (VAlignment)v,
				o => (int)o.TextLineRenderer.VerticalAlignment,
				0);
			map.Register<TextRendererNode, int>("StretchMode2",
				(o, v) => o.TextLineRenderer.StretchMode = (StretchMode)v,
				o => (int)o.TextLineRenderer.StretchMode,
				0);
			map.Register<TextRendererNode, int>("StretchDirection2",
				(o, v) => o.TextLineRenderer.StretchDirection = (StretchDirection)v,
				o => (int)o.TextLineRenderer.StretchDirection,
				0);

			// Base node properties are registered after this type's own, into the same map.
			return Node.RegisterProperties(map);
		}

		/// <summary>
		/// Gets or sets the text
		/// </summary>
		public string Text
		{
			get { return EditedLine.Text; }
			set { EditedLine.Text = value; }
		}

		/// <summary>
		/// Draw the lines
		/// </summary>
		/// <param name="time">gametime</param>
		/// <param name="batcher">The batcher</param>
		protected override void DrawSelf(GameTime time, Batcher batcher)
		{
			// The renderer draws with the node's world transform and color into the quad batcher.
			TextLineRenderer.Draw(
				TransformModel.worldPosition,
				TransformModel.origin,
				TransformModel.worldTransform,
				TransformModel.worldColor,
                batcher.UseQuadBatcher()
			);
		}

		/// <summary>
		/// Dispose render context
		/// </summary>
		/// <param name="disposing">-</param>
		protected override void Dispose(bool disposing)
		{
			// The render context is disposed only on explicit disposal, after the base has run.
			base.Dispose(disposing);

			if (disposing)
				RenderContext.Dispose();
		}
	}
}
