/*
 * An obstacle with a position, a collision size, an alive flag, a settable Pattern array of
 * obstacles and an Avoided flag. It has Update and Draw taking GameTime, plus Start, Stop and
 * Destroy. Kill's prize argument defaults to true.
 */
using Pulse;
using Pulse.Graphics.Batching;

namespace BelviRen.Play.Obstacles
{
    public interface IObstacle
    {
        Vector2D Position { get; }

        Vector2D CollisionSize { get; }

        bool IsAlive { get;}

        IObstacle[] Pattern {get; set; }

        bool Avoided { get; set; }

        void Update(GameTime time);
        
        void Draw(GameTime time, Batcher batcher);
        
        void Destroy();
        
        void Start();
        
        void Stop();

        void Kill(bool prize = true);
    }
}
