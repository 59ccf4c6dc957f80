/*
 * An IIntroVideoScreen that shows nothing: IsPlaying stays false, Play finishes at once with true,
 * and Update, Draw and SendEvent do no work.
 */
using System.Threading.Tasks;
using Pulse.Events;
using Pulse.Graphics.Batching;

namespace BelviRen.Common
{
    public class NoVideoScreen : IIntroVideoScreen {
        public NoVideoScreen() {
            IsPlaying = false;
        }

        public bool IsPlaying { get; private set; }

        public Task<bool> Play() {
            // The task is already complete, so a caller that awaits Play continues without delay.
            return Task.FromResult(true);
          
        }

        public void Update(Pulse.GameTime time) {
        }

        public void Draw(Pulse.GameTime time, Batcher batcher) {
        }

        public void SendEvent(Event e) { }
    }
}
