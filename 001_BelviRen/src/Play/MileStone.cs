/*
 * Shows a distance marker whose caption is drawn only while its Y position lies strictly inside
 * the camera frustum's vertical range.
 */
using Pulse;
using Pulse.Components;
using Pulse.Graphics.Batching;
using Pulse.Scene;

namespace BelviRen.Play
{
	internal class MileStone
	{
		Node _node;
		TextRendererNode _text;

		public void Create(NodesFactory nodesFactory)
		{
			_node = nodesFactory.CreateMileStoneNode();
			_text = _node.FindById<TextRendererNode>("mileStone");
		}

		public void Destroy()
		{
			_node.Dispose();
		}

		public void Update(GameTime time)
		{
			_node.Update(time);
		}

		public void Draw(GameTime time, Batcher batcher, Camera camera)
		{
			var top = camera.Frustum.Y;
			var bottom = camera.Frustum.Y + camera.Frustum.Height;
			var line = _node.TransformModel.Position.Y;
			if (line > top && line < bottom)
			{
				_node.Draw(time, batcher);
			}
		}

		public void SetDistance(float distance, string caption)
		{
			// The marker is placed at negative distance on Y, so larger distances sit at smaller Y
			// values.
			_node.TransformModel.Position = new Vector2D(0, -distance);
			_text.EditedLine.Text = caption;
		}
	}
}
