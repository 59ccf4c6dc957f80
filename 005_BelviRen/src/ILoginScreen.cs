/*
 * Login screen contract. Create receives the game, a content manager and a loading Task, and the
 * screen is driven by Update, Draw and touch events passed to SendEvent. It raises Connect or Exit
 * and reports completion through IsFinished.
 */
using System;
using System.Threading.Tasks;
using Pulse;
using Pulse.Content;
using Pulse.Events;
using Pulse.Graphics.Batching;

namespace BelviRen {
	public interface ILoginScreen {
		event Action Connect;
		event Action Exit;

		bool IsFinished();

		void Create(Game game, IContentManager contentManager, Task loadingTask);
		void Start();

		void Update(GameTime time);
		void Draw(GameTime time, Batcher batcher);

		void SendEvent(AbstractTouchEvent e);
	}
}
