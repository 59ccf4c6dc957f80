/*
 * Exposes a particle array together with a separate particle count.
 */
using System;

namespace Pulse.Particles
{
	public interface IParticleSystem
	{
		Int32 ParticleCount { get; }
		Particle[] Particles { get; }
	}
}
