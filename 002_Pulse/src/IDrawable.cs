/*
 * Drawable with visibility and draw order, each of which raises an event carrying the sender; Draw
 * receives the time and a Batcher.
 */
using System;

using Pulse.Graphics.Batching;

namespace Pulse
{
    public interface IDrawable
    {
        event Action<IDrawable> DrawOrderChanged;

        event Action<IDrawable> VisibleChanged;

        bool Visible { get; set; }

        int DrawOrder { get; set; }

        void Draw(GameTime time, Batcher batcher);
    }
}
