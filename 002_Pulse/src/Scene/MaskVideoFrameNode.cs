/*
 * Masks with a single frame of a video. Initialization opens the stream named by VideoName, asks
 * the game's media providers for a video decoder over it, and wraps the decoder in a
 * VideoFrameSource. Each Draw fetches the frame numbered by Frame and points the mask model at
 * that frame's texture. Deinitialization disposes the frame source.
 */
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics.Batching;
using Pulse.Media;
using Pulse.Video;
using System.IO;

namespace Pulse.Scene
{
    public class MaskVideoFrameNode : MaskModelNode
    {
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        private VideoFrameSource _videoFrameSource;

        public string VideoName;
        public int Frame;

        public MaskVideoFrameNode(Game game, IContentManager manager) : base(game, manager)
        {
        }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register<MaskVideoFrameNode, int>("Frame", delegate (MaskVideoFrameNode o, int v) { o.Frame = v; }, delegate (MaskVideoFrameNode o) { return o.Frame; }, 0);
            map.Register<MaskVideoFrameNode, string>("VideoName", delegate (MaskVideoFrameNode o, string v) { o.VideoName = v; }, delegate (MaskVideoFrameNode o) { return o.VideoName; }, null);

            return MaskModelNode.RegisterProperties(map);
        }

        public VideoFrameSource VideoFrameSource
        {
            get { return _videoFrameSource; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The frame source is created even when no name is set or the stream is null; in that
            // case it receives a null decoder.
            IVideoDecoder decoder = null;

            if (!string.IsNullOrEmpty(VideoName))
            {
                Stream stream = ContentManager.OpenStream(VideoName);

                if (stream != null)
                {
                    IVideoDecoderProvider provider = Game.MediaProviders.GetProvider<IVideoDecoderProvider>();
                    decoder = provider.GetVideoDecoder(stream);
                }
            }

            _videoFrameSource = new VideoFrameSource(GraphicsDevice, decoder);
        }

        protected override void OnDeinitialize()
        {
            base.OnDeinitialize();

            VideoFrameSource.Dispose();
        }

        public override void Draw(GameTime time, Batcher batcher)
        {
            VideoFrame frame = VideoFrameSource.GetFrame(Frame);

            // A null frame leaves the previous mask texture and source rectangle in place.
            if (frame != null)
            {
                MaskModel.MaskTexture = frame.FrameTexture;
                // The source rectangle covers the whole frame texture, e.g. 0, 0, 640, 360 for a
                // 640 by 360 frame.
                MaskModel.SourceFrame = new Rectangle(0, 0, frame.FrameTexture.Width, frame.FrameTexture.Height);
            }

            base.Draw(time, batcher);
        }
    }
}
