/*
 * Game obstacle with a position, a collision size and an alive flag. It is driven by Update and
 * Draw and controlled through Start, Stop, Destroy and Kill, whose prize flag defaults to true.
 */
using Pulse;
using Pulse.Graphics.Batching;

namespace BelviRen.Play.Obstacles
{
	public interface IObstacle
	{
		Vector2D Position { get; }
		Vector2D CollisionSize { get; }
		
		bool IsAlive { get; }

		void Update(GameTime time);
		void Draw(GameTime time, Batcher batcher);
		void Destroy();
		void Start();
		void Stop();
		void Kill(bool prize = true);
	}
}
