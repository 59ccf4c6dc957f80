/*
 * Intro video screen. Play starts it asynchronously and returns a bool, IsPlaying reports its
 * state, and the host feeds it frame updates, draws and events.
 */
using System.Threading.Tasks;
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;

namespace BelviRen.Common.Portable
{
	public interface IIntroVideoScreen
	{
		Task<bool> Play();
		bool IsPlaying { get; }

		void Update(GameTime time);
		void Draw(GameTime time, Batcher batcher);

		void SendEvent(Event e);
	}
}
