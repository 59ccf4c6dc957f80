/*
 * Wraps one milestone marker node. SetDistance places it at Y equal to minus the distance with a
 * caption, so 500 puts it at Y -500. Draw renders it only while that Y lies strictly inside the
 * camera frustum's vertical span, but Update runs regardless.
 */
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Scene;

namespace BelviRen.Play
{
	internal class MileStone
	{
		private Node _node;
		private TextRendererNode _text;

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
			float top = camera.Frustum.Y;
			float bottom = camera.Frustum.Y + camera.Frustum.Height;

			float pos = _node.TransformModel.Position.Y;
			if (pos > top && pos < bottom)
			{
				_node.Draw(time, batcher);
			}
		}

		public void SetDistance(float distance, string caption)
		{
			_node.TransformModel.Position = new Vector2D(0.0f, -distance);
			_text.EditedLine.Text = caption;
		}
	}
}
