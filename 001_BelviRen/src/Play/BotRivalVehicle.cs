/*
 * Rival car variant whose node comes from the shared rival-vehicle node rather than a player car
 * node; the look is picked by a "bot" plus vehicle id event, and the avatar is removed before the
 * node goes back to the factory.
 */
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Rivals;
using Pulse;
using Pulse.Events;
using Pulse.Scene;

namespace BelviRen.Play
{
    internal class BotRivalVehicle : RivalVehicle
    {
        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var vehicle = Rival.VehicleWon;
            var node = nodesFactory.CreateRivalVehicleNode();
            // E.g. a won vehicle with Id 3 sends the event "bot3".
            node.StateMachine.SendEvent(new ParamEvent<string>("bot" + vehicle.Id));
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
