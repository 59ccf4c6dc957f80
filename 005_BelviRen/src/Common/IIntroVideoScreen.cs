/*
 * Intro video contract. Play returns a Task<bool>, and the host drives the screen each frame
 * through Update and Draw and forwards input through SendEvent.
 */
using System.Threading.Tasks;
using Pulse;
using Pulse.Graphics.Batching;

namespace BelviRen.Common
{
    public interface IIntroVideoScreen
    {
        Task<bool> Play();
        bool IsPlaying { get; }

        void Update(GameTime time);
        void Draw(GameTime time, Batcher batcher);

        void SendEvent(Pulse.Events.Event e);
    }
}
