/*
 * Holds the set of render states a batch is drawn with, so the batcher can tell whether two
 * stacked entries would draw differently.
 */
using System;
using Pulse.Graphics.States;

namespace Pulse.Graphics.Batching
{
    public struct BatchStates : IEquatable<BatchStates>
    {
        public BlendState BlendState;
        public SamplerState SamplerState;
        public RasterizerState RasterizerState;
        public StencilState StencilState;
        public ProjectionState ProjectionState;
        public Effect Effect;
        
        public bool Equals(BatchStates other)
        {
            // Effect matches if both references are equal or Effect.Equals says so; the other four
            // fields use ==.
            return BlendState == other.BlendState && (Effect == other.Effect || Effect != null && Effect.Equals(other.Effect)) &&
                   (ProjectionState == other.ProjectionState && StencilState == other.StencilState && 
                   SamplerState == other.SamplerState) && RasterizerState == other.RasterizerState;
        }
    }
}
