/*
 * Loads a particle effect. The resource provider parses a tree of particle nodes plus one shared
 * emitter array, and each node is turned recursively into an EmotionParticles object together with
 * its birth and death sub-effects. Sprite and colour-mask names in a node are loaded through the
 * content manager relative to the effect file's directory.
 */
using Pulse.Media;
using Pulse.Particles.Emotion;
using Pulse.Resource.Particles;
using Pulse.Graphics;
using Pulse.Images;

namespace Pulse.Content
{
	public class ParticlesReader : IContentTypeReader<EmotionParticles>
	{
		#region IContentTypeReader

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		#endregion

		#region IContentTypeReader<EmotionParticles>

		public EmotionParticles ReadType(TypeReaderContext context, object instance)
		{
			var mediaProviders = context.Support.MediaProviders;
			var provider = mediaProviders.GetProvider<IResourceProvider>();
			var particlesResource = provider.GetParticlesResource(context.Stream);
			if (particlesResource != null)
			{
				var manager = context.Support.ContentManager;
				var directory = manager.GetDirectoryName(context.ResourceInfo.Name);

				return ReadFromResource(particlesResource.Root, particlesResource.Emitters, directory, manager);
			}
			return null;
		}

		/// <summary>
		/// Returns null for a null node, which ends the recursion at each missing birth or death
		/// branch.
		/// </summary>
		private static EmotionParticles ReadFromResource(ParticleResourceNode node, 
			Emitter[] emitters, string directory, IContentManager manager)
		{
			if (node != null)
			{
				SpriteFrameSheet sprite = null;
				Image colorMask = null;

				// An empty or missing name leaves the sprite or mask null instead of attempting a
				// load.
				if (!string.IsNullOrEmpty(node.SpriteName))
				{
					var name = manager.CombinePath(directory, node.SpriteName);
					sprite = manager.Load<SpriteFrameSheet>(name);
				}

				if (!string.IsNullOrEmpty(node.ColorMaskName))
				{
					var name = manager.CombinePath(directory, node.ColorMaskName);
					colorMask = manager.Load<Image>(name);
				}

				// Sub-effects are built before this node because its constructor takes them.
				var birth = ReadFromResource(node.Birth, emitters, directory, manager);
				var death = ReadFromResource(node.Death, emitters, directory, manager);

				// EmitterIndex selects from the shared array, so several nodes can use one
				// emitter; an index outside the array throws IndexOutOfRangeException.
				var emitter = emitters[node.EmitterIndex];
				return new EmotionParticles(emitter, sprite, colorMask, node.ParticlesFlags, node.MaxParticlesCount, birth, death);
			}
			return null;
		}
		#endregion
	}
}
