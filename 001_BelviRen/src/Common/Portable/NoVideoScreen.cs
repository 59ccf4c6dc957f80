/*
 * Stands in for the intro video when none is shown: it never reports playing, Play completes at
 * once with true, and the update, draw and event hooks do nothing.
 */
using System.Threading.Tasks;
using Pulse;
using Pulse.Graphics.Batching;

namespace BelviRen.Common.Portable
{
    public class NoVideoScreen : IIntroVideoScreen
    {
        public bool IsPlaying { get; private set; }

        public NoVideoScreen()
        {
            IsPlaying = false;
        }

        public Task<bool> Play()
        {
            return Task.FromResult(true);
        }

        public void Update(GameTime time)
        {
        }

        public void Draw(GameTime time, Batcher batcher)
        {
        }

        public void SendEvent(Pulse.Events.Event e )
        {
        }
    }
}
