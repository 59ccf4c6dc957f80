/*
 * Internal loading-screen contract. It repeats ILoadingScreen's members without deriving from it,
 * and adds pause/resume, per-frame Update/Draw and a spinning flag.
 */
using Pulse;
using Pulse.Graphics.Batching;

namespace BelviRen {
    interface ILoadingHandler {
        void ShowLoadingScreen();
        void HideLoadingScreen();

        void PauseLoading();
        void ResumeLoading();

        void Update(GameTime time);
        void Draw(GameTime time, Batcher batcher);

        bool IsSpinning { get; }
        bool IsMessageEnabled { get; set; }
    }
}
