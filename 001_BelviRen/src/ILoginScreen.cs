/*
 * Login screen run by its host. Create receives the game, the content manager and a loading Task,
 * and Start begins the screen. Update, Draw and SendEvent feed it frames and touches, IsFinished
 * reports completion, and Exit signals leaving.
 */
using System;
using System.Threading.Tasks;
using Pulse;
using Pulse.Content;
using Pulse.Events;
using Pulse.Graphics.Batching;

namespace BelviRen
{
    public interface ILoginScreen
    {
        event Action Exit;

        bool IsFinished();
        void Create(Game game, IContentManager contentManager, Task loadingTask);
        void Start();
        void Update(GameTime time);
        void Draw(GameTime time, Batcher batcher);
        void SendEvent(AbstractTouchEvent e);
    }
}
