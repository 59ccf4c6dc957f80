/*
 * Builds a ParticlesResource from a JSON dictionary. GetParticlesResource deserializes a
 * ParticlesDescription, which is a flat array of emitter settings plus a tree of nodes. It turns
 * each EmitterDescription into an engine Emitter by copying fields one to one and converting
 * vector and color descriptions into Vector2D and ColorF values. It then walks the node tree
 * recursively with CreateResource, producing ParticleResourceNode objects that mirror the
 * description tree. Both results go into one ParticlesResource. A null dictionary yields null.
 */
using System.Collections.Generic;
using Pulse.Json;
using Pulse.Graphics;
using Pulse.Particles.Emotion;
using Pulse.Resource.CommonJson;

namespace Pulse.Resource.Particles
{
	/// <summary>
	/// Each field here is copied to the Emitter member of the same name in GetParticlesResource.
	/// Adding a setting therefore means adding it both here and in that initializer.
	/// </summary>
	public class EmitterDescription
	{
		[JsonMember("duration")] public float Duration;
		[JsonMember("initialParticles")] public int InitialParticleCount;
		[JsonMember("emitterPosition")] public Vector2DDescription EmitterPosition;
		[JsonMember("positionVariance")] public Vector2DDescription PositionVariance;
		
		[JsonMember("directionOrigin")] public Vector2DDescription DirectionOrigin;
		
		[JsonMember("magneticPoint")] public Vector2DDescription MagneticPoint;
		[JsonMember("magneticForce")] public float MagneticForce;
		
		[JsonMember("viscosity")] public float Viscosity;
		
		[JsonMember("gravity")] public Vector2DDescription Gravity;
		
		[JsonMember("leftEdge")] public float LeftEdge;
		[JsonMember("leftEdgeBounce")] public float LeftEdgeBounce;
		[JsonMember("rightEdge")] public float RightEdge;
		[JsonMember("rightEdgeBounce")] public float RightEdgeBounce;
		[JsonMember("topEdge")] public float TopEdge;
		[JsonMember("topEdgeBounce")] public float TopEdgeBounce;
		[JsonMember("bottomEdge")] public float BottomEdge;
		[JsonMember("bottomEdgeBounce")] public float BottomEdgeBounce;
		
		[JsonMember("angle")] public float Angle;
		[JsonMember("angleVariance")] public float AngleVariance;
		[JsonMember("lifeTime")] public float LifeTime;
		[JsonMember("lifeTimeVariance")] public float LifeTimeVariance;
		
		[JsonMember("emissionRate")] public float EmissionRate;
		
		[JsonMember("startRotate")] public float StartRotate;
		[JsonMember("startRotateVariance")] public float StartRotateVariance;
		[JsonMember("endRotate")] public float EndRotate;
		[JsonMember("endRotateVariance")] public float EndRotateVariance;
	
		[JsonMember("speed")] public float Speed;
		[JsonMember("speedVariance")] public float SpeedVariance;
		
		[JsonMember("tangentialAccel")] public float TangentialAccel;
		[JsonMember("tangentialAccelVariance")] public float TangentialAccelVariance;
		[JsonMember("radialAccel")] public float RadialAccel;
		[JsonMember("radialAccelVariance")] public float RadialAccelVariance;
		
		[JsonMember("startSize")] public Vector2DDescription StartSize;
		[JsonMember("startSizeVariance")] public Vector2DDescription StartSizeVariance;
		[JsonMember("endSize")] public Vector2DDescription EndSize;
		[JsonMember("endSizeVariance")] public Vector2DDescription EndSizeVariance;

		[JsonMember("startColor")] public ColorFDescription StartColor;
		[JsonMember("startColorVariance")] public ColorFDescription StartColorVariance;
		[JsonMember("endColor")] public ColorFDescription EndColor;
		[JsonMember("endColorVariance")] public ColorFDescription EndColorVariance;

		[JsonMember("startFrame")] public float StartFrame;
		[JsonMember("startFrameVariance")] public float StartFrameVariance;
		[JsonMember("frameSpeed")] public float FrameSpeed;
		[JsonMember("frameSpeedVariance")] public float FrameSpeedVariance;

        /// <summary>
        /// A new instance starts with Duration at -1 rather than the default 0.
        /// </summary>
        public EmitterDescription() 
	    {
            Duration = -1;
	    }
	}

	/// <summary>
	/// This is a node of a binary tree. Birth and Death each hold another node or null, and
	/// CreateResource follows both links.
	/// </summary>
	public class ParticleDescriptionNode
	{
		/// <summary>
		/// The int read from "emitter" is copied unchanged into ParticleResourceNode.EmitterIndex.
		/// </summary>
		[JsonMember("emitter")] public int EmmiterIndex;
		[JsonMember("birth")] public ParticleDescriptionNode Birth;
		[JsonMember("death")] public ParticleDescriptionNode Death;
		[JsonMember("flags")] public ParticlesFlags ParticlesFlags;
		[JsonMember("maxParticlesCount")] public int MaxParticlesCount;
		[JsonMember("spriteName")] public string SpriteName;
		[JsonMember("colorMaskName")] public string ColorMaskName;
	}

	public class ParticlesDescription
	{
		/// <summary>
		/// Order is kept: the Emitter built from Emitters[i] lands at index i of
		/// ParticlesResource.Emitters.
		/// </summary>
		[JsonMember("emitters")] public EmitterDescription[] Emitters;
		[JsonMember("root")] public ParticleDescriptionNode Root;
	}

	public static class ParticlesJsonProvider
	{
		public static ParticlesResource GetParticlesResource(Dictionary<string, object> dict)
		{
			if (dict != null)
			{
				var desc = JsonDeserializer.Deserialize<ParticlesDescription>(dict);
				var sourceEmitters = desc.Emitters;
				// There is one Emitter slot per description. Each slot is filled in the loop, so
				// none stay null.
				var targetEmitters = new Emitter[sourceEmitters.Length];
				
				for (var i = 0; i < sourceEmitters.Length; i++)
				{
					var source = sourceEmitters[i];
					// Vector descriptions are rebuilt component by component from X and Y, and
					// color descriptions from R, G, B and A. Scalar settings are assigned
					// directly.
					var emitter = new Emitter
					{
						Duration = source.Duration,
						InitialParticleCount = source.InitialParticleCount,
						EmitterPosition = new Vector2D(source.EmitterPosition.X, source.EmitterPosition.Y),
						PositionVariance = new Vector2D(source.PositionVariance.X, source.PositionVariance.Y),
						DirectionOrigin = new Vector2D(source.DirectionOrigin.X, source.DirectionOrigin.Y),
						MagneticPoint = new Vector2D(source.MagneticPoint.X, source.MagneticPoint.Y),
						MagneticForce = source.MagneticForce,
						Viscosity = source.Viscosity,
						Gravity = new Vector2D(source.Gravity.X, source.Gravity.Y),
						LeftEdge = source.LeftEdge,
						LeftEdgeBounce = source.LeftEdgeBounce,
						RightEdge = source.RightEdge,
						RightEdgeBounce = source.RightEdgeBounce,
						TopEdge = source.TopEdge,
						TopEdgeBounce = source.TopEdgeBounce,
						BottomEdge = source.BottomEdge,
						BottomEdgeBounce = source.BottomEdgeBounce,
						Angle = source.Angle,
						AngleVariance = source.AngleVariance,
						LifeTime = source.LifeTime,
						LifeTimeVariance = source.LifeTimeVariance,
						EmissionRate = source.EmissionRate,
						StartRotate = source.StartRotate,
						StartRotateVariance = source.StartRotateVariance,
						EndRotate = source.EndRotate,
						EndRotateVariance = source.EndRotateVariance,
						Speed = source.Speed,
						SpeedVariance = source.SpeedVariance,
						TangentialAccel = source.TangentialAccel,
						TangentialAccelVariance = source.TangentialAccelVariance,
						RadialAccel = source.RadialAccel,
						RadialAccelVariance = source.RadialAccelVariance,
						StartSize = new Vector2D(source.StartSize.X, source.StartSize.Y),
						StartSizeVariance = new Vector2D(source.StartSizeVariance.X, source.StartSizeVariance.Y),
						EndSize = new Vector2D(source.EndSize.X, source.EndSize.Y),
						EndSizeVariance = new Vector2D(source.EndSizeVariance.X, source.EndSizeVariance.Y),
						StartColor = new ColorF(source.StartColor.R, source.StartColor.G, source.StartColor.B, source.StartColor.A),
						StartColorVariance = new ColorF(source.StartColorVariance.R, source.StartColorVariance.G, source.StartColorVariance.B, source.StartColorVariance.A),
						EndColor = new ColorF(source.EndColor.R, source.EndColor.G, source.EndColor.B, source.EndColor.A),
						EndColorVariance = new ColorF(source.EndColorVariance.R, source.EndColorVariance.G, source.EndColorVariance.B, source.EndColorVariance.A),
						StartFrame = source.StartFrame,
						StartFrameVariance = source.StartFrameVariance,
						FrameSpeed = source.FrameSpeed,
						FrameSpeedVariance = source.FrameSpeedVariance
					};
					targetEmitters[i] = emitter;
				}
				
				// The emitter array is complete before the tree is converted, and both are handed
				// to the resource together. A missing root produces a null Root.
				return new ParticlesResource(targetEmitters, CreateResource(desc.Root));
			}
			return null;
		}
		
		/// <summary>
		/// This is a depth-first recursive conversion. A null node returns null, which ends the
		/// recursion, and otherwise both subtrees are built before the parent because the
		/// constructor takes them as arguments. For example, a root whose Birth child has no links
		/// yields two nodes: the root with Death null, and the child with Birth and Death null.
		/// </summary>
		private static ParticleResourceNode CreateResource(ParticleDescriptionNode node)
		{
			return null != node
				? new ParticleResourceNode(
					node.EmmiterIndex,
					node.MaxParticlesCount,
					node.ParticlesFlags,
					node.SpriteName,
					node.ColorMaskName,
					CreateResource(node.Birth), 
					CreateResource(node.Death))
				: null;
		}
	}

	/// <summary>
	/// The fields are readonly, so a node's links and settings are fixed once CreateResource has
	/// built it bottom-up.
	/// </summary>
	public class ParticleResourceNode
	{
		public readonly int EmitterIndex;
		public readonly int MaxParticlesCount;
		public readonly ParticlesFlags ParticlesFlags;
		public readonly string SpriteName;
		public readonly string ColorMaskName;
		public readonly ParticleResourceNode Birth;
		public readonly ParticleResourceNode Death;

		public ParticleResourceNode(int emitterIndex,
			int maxParticlesCount,
			ParticlesFlags flags,
			string spriteName,
			string colorMaskName,
			ParticleResourceNode birth,
			ParticleResourceNode death)
		{
			EmitterIndex = emitterIndex;
			MaxParticlesCount = maxParticlesCount;
			ParticlesFlags = flags;
			SpriteName = spriteName;
			ColorMaskName = colorMaskName;
			Birth = birth;
			Death = death;
		}
	}

	/// <summary>
	/// Pairs the converted emitter array with the root of the converted node tree.
	/// </summary>
	public class ParticlesResource
	{
		public readonly Emitter[] Emitters;
		public readonly ParticleResourceNode Root;
		
		public ParticlesResource(Emitter[] emitters,ParticleResourceNode root)
		{			
			Emitters = emitters;
			Root = root;
		}
	}
}
