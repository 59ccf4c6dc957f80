/*
 * Defines the particle types for an emitter. EmitterContext carries per-emission state, and
 * ParticlesFlags gives particle properties and emitter parameters their own bits, with named
 * groups and masks. Each Particle struct holds a chosen subset of per-particle values. Every
 * Particle struct begins with the same EmitPosition, Position, LifeTime and Direction fields in
 * that order.
 */
using System;

namespace Pulse.Particles.Emotion
{
	public struct EmitterContext
	{
		public Int32 EmitParticleCount;
		public Single EmitCount;
		public Single ElapsedTime;
		public Vector2D Position;
	}
	
	[Flags]
	public enum ParticlesFlags : Int64
	{
		None = 0x00000000,
		
		BirthLayer = 0x1, //alpha value for blend request
		DeathLayer = 0x2, //alpha value for blend request
		EmitParticleCount = 0x4,
		Direction = 0x8,
		Angle = 0x10,
		Speed = 0x20,
		Acceleration = 0x40,
		Gravity = 0x80,
		Magnetic = 0x100,
		Viscosity = 0x200,
		LeftEdge = 0x400,
		RightEdge = 0x800,
		TopEdge = 0x1000,
		BottomEdge = 0x2000,
		/// <summary>
		/// Composite values are unions of single bits. For example, Environment 0x3F80 is Gravity
		/// 0x80 | Magnetic 0x100 | Viscosity 0x200 | AllEdge 0x3C00.
		/// </summary>
		AllEdge = 0x3C00,	// LeftEdge | RightEdge | TopEdge | BottomEdge
		Environment = 0x3F80,	// Gravity | Magnetic | Viscosity | Edges
		ColorR = 0x4000,
		ColorG = 0x8000,
		ColorB = 0x10000,
		ColorA = 0x20000,
		Color = 0x3C000,
		Rotate = 0x40000,
		RotateByDirection = 0x80000,
		SizeX = 0x100000,
		SizeY = 0x200000,
		Size = 0x300000,
		Frame = 0x400000,
		/// <summary>
		/// ParticleProperties is Direction | Angle | Speed | Acceleration | Color | Size | Frame.
		/// The struct mask drops Angle and Speed and adds Rotate, and the render mask also adds
		/// RotateByDirection.
		/// </summary>
		ParticleProperties = 0x73C078,
		ParticleStructAffectFlagsMask = 0x77C048,
		RenderAffectFlagsMask	= 0x7FC048,
		ColorMask = 0x800000,
		/// <summary>
		/// EmitParameters is ColorMask | BirthLayer | DeathLayer | EmitParticleCount. All sets
		/// every bit up to ColorMask except Rotate and RotateByDirection, and SystemAffectFlagsMask
		/// leaves out only RotateByDirection.
		/// </summary>
		EmitParameters = 0x800007,
		All = 0xF3FFFF,
		SystemAffectFlagsMask = 0xF7FFFF,

		/// <summary>
		/// As an Int64, -1 sets every bit, so Default passes any flag test.
		/// </summary>
		Default = -1
	}
	
	public struct Particle1048584
	{
		public Vector2D EmitPosition; //DONT TOUCH
		public Vector2D Position; //DONT TOUCH
		public Single LifeTime; //DONT TOUCH
		public Vector2D Direction; //DONT TOUCH
		public Single SizeX;
		public Single DeltaSizeX;
	}
	
	public struct Particle442440
	{
		public Vector2D EmitPosition; //DONT TOUCH
		public Vector2D Position; //DONT TOUCH
		public Single LifeTime; //DONT TOUCH

		public Vector2D Direction; //DONT TOUCH
		public Single RadialAccel;
		public Single TangentialAccel;

		public Single ColorR;
		public Single DeltaColorR;
		public Single ColorG;
		public Single DeltaColorG;
		public Single ColorA;
		public Single DeltaColorA;

		public Single Rotate;
		public Single DeltaRotate;
	}

	public struct Particle5750856
	{
		public Vector2D EmitPosition; //DONT TOUCH
		public Vector2D Position; //DONT TOUCH
		public Single LifeTime; //DONT TOUCH

		public Vector2D Direction; //DONT TOUCH
		public Single RadialAccel;
		public Single TangentialAccel;
		
		public Single ColorR;
		public Single DeltaColorR;
		public Single ColorG;
		public Single DeltaColorG;
		public Single ColorB;
		public Single DeltaColorB;
		public Single ColorA;
		public Single DeltaColorA;

		public Single SizeX;
		public Single DeltaSizeX;
		
		public Single Rotate;
		public Single DeltaRotate;

		public Single Frame;
		public Single FrameSpeed;
	}

	public struct Particle7848008
	{
		public Vector2D EmitPosition; //DONT TOUCH
		public Vector2D Position; //DONT TOUCH
		public Single LifeTime; //DONT TOUCH
		
		public Vector2D Direction; //DONT TOUCH
		public Single RadialAccel;
		public Single TangentialAccel;
		
		public Single ColorR;
		public Single DeltaColorR;
		public Single ColorG;
		public Single DeltaColorG;
		public Single ColorB;
		public Single DeltaColorB;
		public Single ColorA;
		public Single DeltaColorA;
		
		public Single SizeX;
		public Single DeltaSizeX;
		public Single SizeY;
		public Single DeltaSizeY;
		
		public Single Rotate;
		public Single DeltaRotate;
		
		public Single Frame;
		public Single FrameSpeed;
	}
}
