/*
 * Plays a video as a sprite: on initialization it opens the content stream named by VideoName,
 * asks the game's video decoder provider for a decoder and wraps it in a VideoFrameSource. On each
 * draw it fetches the frame numbered by Frame and hands it to the base node for rendering.
 * Deinitialization disposes the frame source, so VideoName must be set before initialization.
 */
using System;
using Pulse;
using Pulse.Collections;
using Pulse.Components;
using Pulse.Graphics.Batching;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;

namespace Pulse.Scene
{
  public class VideoSpriteNode : VideoFrameNode
  {
    /// <summary>
    /// Built once for the type and shared by every instance.
    /// </summary>
    public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

    private Video.VideoFrameSource _videoFrameSource;

    public string VideoName;
    public Int32 Frame;

    public VideoSpriteNode(Game game, Content.IContentManager manager) : base(game, manager)
    {

    }

    public override PropertyMap GetPropertyMap()
    {
      return PropertyMap;
    }

    protected static PropertyMap RegisterProperties(PropertyMap map)
    {
      map.Register<VideoSpriteNode, Int32>("Frame",
                                           (o,v) => o.Frame = v,
                                           (o) => o.Frame,
                                           0);

      map.Register<VideoSpriteNode, string>("VideoName",
                                            (o, v) => o.VideoName = v,
                                            (o) => o.VideoName,
                                            null);


      // Appends TextureRendererNode's registrations to the same map.
      return TextureRendererNode.RegisterProperties(map);
    }

    protected override void OnInitialize()
    {
      base.OnInitialize();

      // Stays null if the name is empty, the stream is missing or no decoder is returned; the
      // frame source is still created with it.
      Video.IVideoDecoder decoder = null;
      if (!string.IsNullOrEmpty(VideoName))
      {
        System.IO.Stream videoStream = ContentManager.OpenStream(VideoName);
        if (videoStream != null)
        {
          var provider = Game.MediaProviders.GetProvider<Media.IVideoDecoderProvider>();
          decoder = provider.GetVideoDecoder(videoStream);
          if (decoder != null)
          {
            VideoDescription = decoder.Description;
          }
        }
      }

      _videoFrameSource = new Video.VideoFrameSource(GraphicsDevice, decoder);
    }

    protected override void OnDeinitialize()
    {
      base.OnDeinitialize();
      _videoFrameSource.Dispose();
    }

    protected override void DrawSelf(GameTime time, Batcher batcher)
    { 
      // Set before base.DrawSelf, which renders VideoFrame.
      VideoFrame = _videoFrameSource.GetFrame(Frame);

      base.DrawSelf(time, batcher);
    }
  }
}
