/*
 * Plays a named sound by streaming it. When the node initializes, it opens the content stream
 * named by SoundName, gets an audio decoder for that stream from the game's media providers, and
 * wraps the decoder in a StreamingPlayer that becomes Player. SoundName therefore has to be set
 * before initialization.
 */
using Pulse;
using Pulse.AudioPlayers;
using Pulse.Content;
using Pulse.Audio;
using Pulse.Components;
using Pulse.Scene;
using Pulse.Media;

namespace Pulse.Scene
{
    public class StreamingNode : SoundPlayerNode
    {
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        public StreamingNode(Game game, IContentManager contentManager, ComponentLifeMode mode)
            : base(game, contentManager, mode)
        {
        }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register<StreamingNode, string>("SoundName", (o, v) => o.SoundName = v, o => o.SoundName);
            // This class's SoundName entry goes into the map first; the base class then adds its
            // own entries to the same map.
            return SoundPlayerNode.RegisterProperties(map);
        }

        public StreamingPlayer StreamingPlayer
        {
            // Null when Player is unset or is not a StreamingPlayer.
            get { return Player as StreamingPlayer; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _stream = ContentManager.OpenStream(SoundName);
            // When the stream cannot be opened, no player is created.
            if (_stream != null)
            {
                IAudioDecoderProvider provider = Game.MediaProviders.GetProvider<IAudioDecoderProvider>();
                IAudioDecoder decoder = provider.GetAudioDecoder(_stream);
                Player = new StreamingPlayer(Game.Platform, decoder, 3);
            }
        }

        private System.IO.Stream _stream;
        public string SoundName;
    }
}
