/*
 * Fronts three batchers, two for quads and one for indexed primitives, and keeps a stack of render
 * states for them to draw with. At construction it picks the streaming batchers when the device
 * reports MapBuffer, and the CPU-array batchers otherwise. Only one batcher is current at a time:
 * the Use methods end the old one and begin the chosen one with the top of the stack. Pushes and
 * pops only mark the stack as changed. The restart happens at the next Use call, and only if the
 * top differs from the states last begun. Callers go Begin, then Use, Push, Pop and draw, then
 * End.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Pulse.Dev;
using Pulse.Graphics.States;

namespace Pulse.Graphics.Batching
{
    public class Batcher : Disposable
    {
        private readonly IQuadBatcher _quadBatcher;
        private readonly IQuadBatcher _quadBatcherColorF;
        private readonly IPrimitiveBatcher _primitiveBatcher;
        /// <summary>
        /// A default struct with every field null; the batchers turn null states into RenderSupport
        /// defaults, so this base entry means default drawing with no effect.
        /// </summary>
        private readonly BatchStates _states;
        private readonly Stack<BatchStates> _statesStack;
        private IBatcher _currentBatcher;
        /// <summary>
        /// States the current batcher was last begun with, compared against the stack top in
        /// UseBatcher.
        /// </summary>
        private BatchStates _lastDrawingStates;
        /// <summary>
        /// Set by every push and pop, cleared whenever a batch is begun with the stack top.
        /// </summary>
        private bool _stackChanged;
        public readonly RenderSupport RenderSupport;

        public Batcher(RenderSupport support)
        {
            RenderSupport = support;
            _statesStack = new Stack<BatchStates>();
            _states = new BatchStates();

            if ((support.GraphicsDevice.Info.Capabilities & GraphicsDeviceCapabilities.MapBuffer) != 0)
            {
                _quadBatcher = new StreamingQuadBatcher(support, VertexPosition2DColorTexture.Description);
                _quadBatcherColorF = new StreamingQuadBatcher(support, VertexPosition2DColorFTexture.Description);
                _primitiveBatcher = new StreamingPrimitiveBatcher(support, IndexSize.UnsignedShort,
                    VertexPosition2DColorTexture.Description);
            }
            else
            {
                _quadBatcher = new QuadBatcher(support, VertexPosition2DColorTexture.Description);
                _quadBatcherColorF = new QuadBatcher(support, VertexPosition2DColorFTexture.Description);
                _primitiveBatcher = new PrimitiveBatcher(support, IndexSize.UnsignedShort, VertexPosition2DColorTexture.Description);
            }

            _currentBatcher = _quadBatcher;
        }

        public IQuadBatcher UseQuadBatcher()
        {
            UseBatcher(_quadBatcher);
            return _quadBatcher;
        }

        public IQuadBatcher UseQuadBatcherColorF()
        {
            UseBatcher(_quadBatcherColorF);
            return _quadBatcherColorF;
        }

        public IPrimitiveBatcher UsePrimitiveBatcher()
        {
            UseBatcher(_primitiveBatcher);
            return _primitiveBatcher;
        }

        public void Begin()
        {
            // Begin rebuilds the stack with one base entry. Popping that entry leaves the stack
            // empty, and the next Peek throws InvalidOperationException.
            _statesStack.Clear();
            _statesStack.Push(_states);
            _lastDrawingStates = _states;
            _stackChanged = false;

            // All nulls here match the all-null base entry on the stack.
            _currentBatcher.Begin(null, null, null, null, null, null);
        }

        public void End()
        {
            _currentBatcher.End();
        }

        /// <summary>
        /// Draws pending geometry and begins again with the stack top at once, without waiting for
        /// the next Use call.
        /// </summary>
        public void Flush()
        {
            _currentBatcher.End();
            _stackChanged = false;
            var states = _statesStack.Peek();
            _lastDrawingStates = states;

            _currentBatcher.Begin(states.BlendState, states.SamplerState, states.RasterizerState,
                states.StencilState, states.ProjectionState, states.Effect);
        }

        public BatchStates PeekStates()
        {
            return _statesStack.Peek();
        }

        public void PushStates(Effect effect)
        {
            PushStates(null, null, null, null, null, effect);
        }

        public void PushStates(BlendState blendState, Effect effect)
        {
            PushStates(blendState, null, null, null, null, effect);
        }

        public void PushStates(BlendState blendState = null, SamplerState samplerState = null,
            RasterizerState rasterState = null, StencilState stencilState = null,
            ProjectionState projectionState = null, Effect effect = null)
        {
            // Peek returns a copy of the struct, so edits to last build the new entry and leave
            // the one below untouched. Example: with top {Blend A}, PushStates(samplerState: S)
            // pushes {Blend A, Sampler S}, and a later pop restores {Blend A}.
            var last = _statesStack.Peek();

            if (blendState != null)
                last.BlendState = blendState;

            if (samplerState != null)
                last.SamplerState = samplerState;

            if (rasterState != null)
                last.RasterizerState = rasterState;

            if (stencilState != null)
                last.StencilState = stencilState;

            if (projectionState != null)
                last.ProjectionState = projectionState;

            if (effect != null)
                last.Effect = effect;

            _statesStack.Push(last);
            _stackChanged = true;
        }

        /// <summary>
        /// Pushed as given: null fields mean batcher defaults here, not the values from the entry
        /// below.
        /// </summary>
        public void PushStates(BatchStates state)
        {
            _statesStack.Push(state);
            _stackChanged = true;
        }

        public BatchStates PopStates()
        {
            // The pop takes effect at the next Use call, not immediately.
            _stackChanged = true;
            return _statesStack.Pop();
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _quadBatcher.Dispose();
            _quadBatcherColorF.Dispose();
            _primitiveBatcher.Dispose();
        }

        [Conditional("DEBUG")]
        private void CheckState(ref BatchStates state)
        {
            if (DebugOptions.DisableBatchState == true)
            {
                state.BlendState      = null;
                state.SamplerState    = null;
                state.RasterizerState = null;
                state.StencilState    = null;
                state.ProjectionState = null;
                state.Effect          = null;
            }
        }

        private void UseBatcher(IBatcher batcher)
        {
            // Switching ends the old batcher, which draws what it holds, and begins the new one
            // with the stack top. That already applies any pending change, so the flag is cleared.
            if (_currentBatcher != batcher)
            {
                var states = _statesStack.Peek();
                _currentBatcher.End();

                batcher.Begin(states.BlendState, states.SamplerState, states.RasterizerState,
                    states.StencilState, states.ProjectionState, states.Effect);

                _lastDrawingStates = states;
                _stackChanged = false;
                _currentBatcher = batcher;
            }

            if (_stackChanged)
            {
                _stackChanged = false;
                var states = _statesStack.Peek();

                // Equality avoids a needless restart: a push followed by a pop with no draws in
                // between leaves the top equal to the states last begun.
                if (!states.Equals(_lastDrawingStates))
                {
                    _currentBatcher.End();

                    _currentBatcher.Begin(states.BlendState, states.SamplerState, states.RasterizerState,
                        states.StencilState, states.ProjectionState, states.Effect);

                    _lastDrawingStates = states;
                }
            }
        }
    }
}
