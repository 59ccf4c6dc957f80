/*
 * Resource base with the same lost and ready tracking, built on DisposableResource. DeviceReady
 * and DeviceLost reach ContextReady and ContextLost through handlers made by
 * WeakEventHandler.Make. Each calls its abstract hook only while the device status is Normal and
 * only when _contextReady changes, then updates the flag. Managed disposal detaches both handlers
 * before the base disposal runs.
 */
namespace Pulse.Graphics
{
    public abstract class GraphicsResource : DisposableResource
    {
        private readonly WeakEventHandler<IGraphicsDevice, GraphicsResource> _gfxDeviceReadyHandler;
        private readonly WeakEventHandler<IGraphicsDevice, GraphicsResource> _gfxDeviceLostHandler;

        public readonly IGraphicsDevice GraphicsDevice;

        /// <summary>
        /// The flag absorbs duplicate events: a second DeviceReady with no DeviceLost in between
        /// does nothing.
        /// </summary>
        bool _contextReady;

        protected GraphicsResource(IGraphicsDevice device)
        {
            GraphicsDevice = device;

            _gfxDeviceReadyHandler = WeakEventHandler.Make<IGraphicsDevice, GraphicsResource>(GraphicsDevice, this, c => c.ContextReady(), (s, e) => s.DeviceReady -= e);
            _gfxDeviceLostHandler = WeakEventHandler.Make<IGraphicsDevice, GraphicsResource>(GraphicsDevice, this, c => c.ContextLost(), (s, e) => s.DeviceLost -= e);

            GraphicsDevice.DeviceReady += _gfxDeviceReadyHandler;
            GraphicsDevice.DeviceLost += _gfxDeviceLostHandler;

            if (GraphicsDevice.Status == GraphicsDeviceStatus.Normal)
            {
                _contextReady = true;
            }
        }

        public void ContextReady()
        {
            if (GraphicsDevice.Status == GraphicsDeviceStatus.Normal && !_contextReady)
            {
                OnContextReady();

                _contextReady = true;
            }
        }

        public void ContextLost()
        {
            if (GraphicsDevice.Status == GraphicsDeviceStatus.Normal && _contextReady)
            {
                OnContextLost();

                _contextReady = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                GraphicsDevice.DeviceReady -= _gfxDeviceReadyHandler;
                GraphicsDevice.DeviceLost -= _gfxDeviceLostHandler;
            }

            // Base disposal runs whether or not disposing is true, after the handlers are
            // detached.
            base.Dispose(disposing);
        }

        protected abstract void OnContextLost();

        protected abstract void OnContextReady();
    }
}
