/*
 * A collectable showing a rival's avatar. Create stores the menu factory and rival first, because
 * the base Create immediately calls CreateNode, which builds the avatar from both.
 */
using Pulse;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Rivals;

namespace BelviRen.Play.Powerups
{
    class PlayerRivalPowerUp : Powerup
    {
        private MenuNodesFactory _menuNodesFactory;

        private AvatarHelper _avatarHelper;

        private GameRival _rival;

        public GameRival Rival { get { return _rival; } }

        public PlayerRivalPowerUp()
            : base(Type.Rival)
        {

        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var node = nodesFactory.CreateRivalPowerUp();
            var playerNode = node.FindById("player");
            _avatarHelper = new AvatarHelper(playerNode, _menuNodesFactory.CreateFriendAvatarNode());
            // A rival with no icon gets the MalePassed avatar state instead of a texture.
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
            // The avatar helper is detached from its parent with delayed removal before the node
            // goes back to the factory.
            _avatarHelper.Parent.RemoveChild(_avatarHelper, ComponentRemoveMode.Delayed);
            nodesFactory.DestroyRivalPowerUp(node);
        }

        public void Create(NodesFactory nodesFactory, MenuNodesFactory menuNodesFactory, Physics physics, GameRival rival)
        {
            _menuNodesFactory = menuNodesFactory;
            _rival = rival;
            Create(nodesFactory, physics);
        }
    }
}
