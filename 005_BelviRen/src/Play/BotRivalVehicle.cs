/*
 * Rival vehicle for bot opponents. Its node comes from the factory's rival-vehicle creator, is
 * switched to a state named "bot" plus the winning vehicle's Id, and gets an avatar node.
 * DestroyNode removes the avatar before returning the node.
 */
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Play.Obstacles;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Play
{
    class BotRivalVehicle : RivalVehicle
    {
        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var opponent = Rival.VehicleWon;

            Node node = nodesFactory.CreateRivalVehicleNode();
            // For example, an Id of 3 sends the event "bot3".
            node.StateMachine.SendEvent(new ParamEvent<string>("bot" + opponent.Id));

            CreateAvatarNode(node);

            return node;
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            DestroyAvatarNode();
            nodesFactory.DestroyRivalVehicleNode(node);
        }
    }
}
