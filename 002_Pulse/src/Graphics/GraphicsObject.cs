/*
 * Base for objects whose device-side state must be rebuilt when the graphics device is lost and
 * comes back. The constructor hooks the device's DeviceReady and DeviceLost events to ContextReady
 * and ContextLost. Those call the subclass's OnContextReady or OnContextLost only while the device
 * reports Normal and only when _contextReady actually changes. Dispose removes both handlers.
 */
namespace Pulse.Graphics
{
    public abstract class GraphicsObject : Disposable
    {
        private readonly WeakEventHandler<IGraphicsDevice, GraphicsObject> _gfxDeviceReadyHandler;
        private readonly WeakEventHandler<IGraphicsDevice, GraphicsObject> _gfxDeviceLostHandler;

        public readonly IGraphicsDevice GraphicsDevice;
        
        bool _contextReady;

        protected GraphicsObject(IGraphicsDevice device)
        {
            GraphicsDevice = device;

            // The first lambda forwards the event to this object; the second tells the handler how
            // to remove itself from the device event.
            _gfxDeviceReadyHandler = WeakEventHandler.Make<IGraphicsDevice, GraphicsObject>(GraphicsDevice, this, c => c.ContextReady(), (s, e) => s.DeviceReady -= e);
            _gfxDeviceLostHandler = WeakEventHandler.Make<IGraphicsDevice, GraphicsObject>(GraphicsDevice, this, c => c.ContextLost(), (s, e) => s.DeviceLost -= e);

            GraphicsDevice.DeviceReady += _gfxDeviceReadyHandler;
            GraphicsDevice.DeviceLost += _gfxDeviceLostHandler;

            // Starts ready when the device is already Normal, so the first DeviceReady does not
            // run OnContextReady a second time.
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
        }

        protected abstract void OnContextLost();

        protected abstract void OnContextReady();
    }
}
