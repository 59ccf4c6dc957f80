/*
 * Pickup that carries a GameRival. The rival-specific Create stores the menu factory and the
 * rival, then the base Create calls CreateNode. CreateNode attaches an avatar to the node's
 * "player" child, showing the rival's icon or a default avatar state.
 */
using Box2D.XNA;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Rivals;
using Pulse.Scene;

namespace BelviRen.Play.Powerups
{
    class PlayerRivalPowerUp : Powerup
    {
        private MenuNodesFactory _menuNodesFactory;

        private AvatarHelper _avatarHelper;

        private GameRival _rival;

        public PlayerRivalPowerUp()
            : base(Type.Rival)
        {
        }

        public GameRival Rival
        {
            get { return _rival; }
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var node = nodesFactory.CreateRivalPowerUp();
            var rivalNode = node.FindById("player");
            // Reads _menuNodesFactory and _rival, which the four-argument Create assigns before
            // this runs; through any other path they would still be null.
            _avatarHelper = new AvatarHelper(rivalNode, _menuNodesFactory.CreateFriendAvatarNode());
            if (_rival.Icon != null)
            {
                _avatarHelper.SetTexture(_rival.Icon);
            }
            else
            {
                _avatarHelper.SetState(AvatarHelper.State.MalePassed);
            }
            return node;
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            // Detaches the avatar from its parent before the rival node goes back to the factory.
            _avatarHelper.Parent.RemoveChild(_avatarHelper);
            nodesFactory.DestroyRivalPowerUp(node);
        }

        public void Create(NodesFactory nodesFactory, MenuNodesFactory menuNodesFactory, PhysicsSystem.Physics physics, GameRival rival)
        {
            _menuNodesFactory = menuNodesFactory;
            _rival = rival;
            Create(nodesFactory, physics);
        }
    }
}
