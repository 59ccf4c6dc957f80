/*
 * Updatable object with an active flag and an update order, each of which raises a change event
 * carrying the sender.
 */
using System;

namespace Pulse
{
    public interface IUpdateable
    {
        event Action<IUpdateable> UpdateOrderChanged;

        event Action<IUpdateable> ActiveChanged;

        bool Active { get; set; }

        int UpdateOrder { get; set; }

        void Update(GameTime time);
    }
}
