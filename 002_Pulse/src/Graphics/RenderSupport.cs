/*
 * Builds and owns the shared rendering helpers for one graphics device: state managers for
 * blending, rasterizing, stencil and sampling, the texture and program managers, the quad index
 * list, the batcher and the effect registry. The constructor then registers the built-in effects
 * and picks default states, mostly from the managers. Dispose releases the managers, the quad
 * indices and the batcher.
 */
using Pulse.Graphics.Batching;
using Pulse.Graphics.States;

namespace Pulse.Graphics
{
    public class RenderSupport : Disposable
    {
        public readonly IGraphicsDevice GraphicsDevice;

        public readonly BlendStatesManager BlendStatesManager;
        public readonly RasterizerStatesManager RasterizerStatesManager;
        public readonly StencilStatesManager StencilStatesManager;
        public readonly SamplerStatesManager SamplerStatesManager;
        public readonly TextureManager TextureManager;
        public readonly ProgramManager ProgramManager;

        public readonly QuadIndices QuadIndices;

        public readonly Batcher Batcher;

        public readonly EffectRegistrator EffectRegistrator;

        public ProjectionState DefaultProjectionState;
        public BlendState DefaultBlendState;
        public SamplerState DefaultSamplerState;
        public RasterizerState DefaultRasterizerState;
        public StencilState DefaultStencilState;

        public RenderSupport(IThreadEnvironment environment, IGraphicsDevice device)
        {
            GraphicsDevice = device;

            BlendStatesManager = new BlendStatesManager(environment, device);
            RasterizerStatesManager = new RasterizerStatesManager(environment, device);
            StencilStatesManager = new StencilStatesManager(environment, device);
            SamplerStatesManager = new SamplerStatesManager(environment, device);
            TextureManager = new TextureManager(environment, device);
            ProgramManager = new ProgramManager(environment, device);

            QuadIndices = new QuadIndices(device);

            // Batcher and EffectRegistrator receive this while the constructor is still running.
            // The fields assigned above are already set, but the Default* fields below are not
            // yet.
            Batcher = new Batcher(this);

            EffectRegistrator = new EffectRegistrator(this);

            // Each factory receives this RenderSupport as r, and only Joint also uses the second
            // argument t. Each factory is registered together with its effect's InterfaceMask.
            EffectRegistrator.RegisterEffect((r, t) => new Brightness(r), Brightness.InterfaceMask);
            EffectRegistrator.RegisterEffect((r, t) => new Saturation(r), Saturation.InterfaceMask);
            EffectRegistrator.RegisterEffect((r, t) => new Contrast(r), Contrast.InterfaceMask);
            EffectRegistrator.RegisterEffect((r, t) => new Hue(r), Hue.InterfaceMask);
            EffectRegistrator.RegisterEffect((r, t) => new ColorModulation(r), ColorModulation.InterfaceMask);
            EffectRegistrator.RegisterEffect((r, t) => new ColorOffset(r), ColorOffset.InterfaceMask);
            EffectRegistrator.RegisterEffect((r, t) => new Mask(r), Mask.InterfaceMask);
            EffectRegistrator.RegisterEffect((r, t) => new YuvConversion(r), YuvConversion.InterfaceMask);
            EffectRegistrator.RegisterEffect((r, t) => new MultiTexture(r), MultiTexture.InterfaceMask);
            EffectRegistrator.RegisterEffect((r, t) => new Joint(r, t), Joint.InterfaceMask);

            // The projection state is created directly on the device, while the other defaults are
            // presets the managers already hold. These fields are not readonly and can be replaced
            // later.
            DefaultProjectionState = device.CreateState<ProjectionState>(ProjectionDescription.Parallel);
            DefaultBlendState = BlendStatesManager.Disabled;
            DefaultSamplerState = SamplerStatesManager.LinearClamp;
            DefaultRasterizerState = RasterizerStatesManager.ScissorDisableViewPortDisable;
            DefaultStencilState = StencilStatesManager.Disabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The state, texture and program managers are disposed first, then the quad
                // indices and the batcher.
                BlendStatesManager.Dispose();
                RasterizerStatesManager.Dispose();
                StencilStatesManager.Dispose();
                SamplerStatesManager.Dispose();
                TextureManager.Dispose();
                ProgramManager.Dispose();

                QuadIndices.Dispose();
                Batcher.Dispose();
            }
        }
    }
}
