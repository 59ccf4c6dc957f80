/*
 * A scene node that plays a sound chosen by name. SoundName is registered in a shared static
 * property map so it can be set and read by name. On initialization, the node loads that resource
 * and stores a SoundPlayer in the inherited Player.
 */
using Pulse.Audio;
using Pulse.AudioPlayers;
using Pulse.Components;
using Pulse.Content;

namespace Pulse.Scene
{
    public class SoundNode : SoundPlayerNode
    {
        public string SoundName;

        public SoundNode (Game game, IContentManager contentManager, ComponentLifeMode mode) : base (game, contentManager, mode)
        {
        }

        public override PropertyMap GetPropertyMap ()
        {
            return PropertyMap;
        }

        public static readonly PropertyMap PropertyMap = RegisterProperties (new PropertyMap ());
        protected static PropertyMap RegisterProperties (PropertyMap map)
        {
            map.Register<SoundNode, string> (
                "SoundName",
                (SoundNode o, string v) => { o.SoundName = v; },
                (SoundNode o) => o.SoundName
            );

            // Chains to the base registration so the same map also carries the inherited
            // properties.
            return SoundPlayerNode.RegisterProperties (map);
        }

        public SoundPlayer SoundPlayer
        {
            // Null until OnInitialize assigns Player, or if Player holds a different player type.
            get { return Player as SoundPlayer; }
        }

        protected override void OnInitialize ()
        {
            base.OnInitialize ();

            // SoundName must already be set here, since it is read only once, at initialization.
            Player = new SoundPlayer (Game.Platform, ContentManager.Load<SoundResource> (SoundName));
        }
    }
}
