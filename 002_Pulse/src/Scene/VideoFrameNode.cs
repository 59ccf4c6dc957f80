using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Video;

namespace Pulse.Scene
{
	/// <summary>
	/// A node for rendering video frames
	/// </summary>
	public class VideoFrameNode : TextureRendererNode
	{
		private readonly IVideoFrameEffectBinder _binder;
		private VideoDescription _videoDescription;
		/// <summary>
		/// Mask of effect interfaces required by the current video format; it stays 0 until a
		/// description is set.
		/// </summary>
		private int _effectTypeMask;
		private Effect _effect;

		/// <summary>
		/// The video frame. Note - must use standard quad batcher rendering.
		/// </summary>
		public VideoFrame VideoFrame;

		/// <summary>
		/// Create node instance
		/// </summary>
		/// <param name="game">the game</param>
		/// <param name="manager">the content manager</param>
		public VideoFrameNode(Game game, IContentManager manager)
			: base(game, manager)
		{
			_binder = VideoFrameEffectBinder.DefaultBinder;
			// Recomposes the video effect whenever the node's base effect changes.
			EffectChanged += OnEffectChanged;
		}

		/// <summary>
		/// Gets or sets video description.
		/// </summary>
		public VideoDescription VideoDescription
		{
			get
			{
				return _videoDescription;
			}
			set
			{
				if (_videoDescription != value)
				{
					_videoDescription = value;

					// A null description keeps the previous mask, source frame and composed
					// effect.
					if (_videoDescription != null)
					{
						var effectType = _binder.Description2EffectType(_videoDescription);
						_effectTypeMask = Effect.GetInterfaceMask(effectType);

						// The source frame covers the whole video frame, e.g. 640 by 360 for a
						// 640x360 description.
						TextureRenderer.SourceFrame = new Rectangle(0, 0, (int)_videoDescription.FrameWidth, (int)_videoDescription.FrameHeight);

						// Compose effect
						_effect = RenderSupport.EffectRegistrator.ComposeEffect(Effect, _effectTypeMask);
					}
				}
			}
		}

		private void OnEffectChanged(Effect effect)
		{
			_effect = RenderSupport.EffectRegistrator.ComposeEffect(effect, _effectTypeMask);
		}

		/// <summary>
		/// Draw the node
		/// </summary>
		/// <param name="time">gametime</param>
		/// <param name="batcher">batcher to draw into</param>
		protected override void DrawSelf(GameTime time, Batcher batcher)
		{
			// Nothing is drawn until a frame is assigned.
			if (VideoFrame != null)
			{
				// Set effect params
				_binder.SetupEffect(_effect, VideoFrame);

				// Set texture
				TextureRenderer.Texture = VideoFrame.FrameTexture;

				// Apply custom params
				if (_effect != null && ProcessedCustomModels != null)
					ProcessedCustomModels.ApplyEffectParams(_effect);

				// States are pushed around the base draw so the video effect applies only to this
				// quad and is restored afterwards.
				batcher.PushStates(_effect);
				base.DrawSelf(time, batcher);
				batcher.PopStates();
			}
		}
	}
}
