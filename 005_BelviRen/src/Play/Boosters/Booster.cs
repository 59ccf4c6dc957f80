/*
 * Base class for power-ups attached to the player vehicle, plus helpers that classify booster
 * types and map between simple and super variants. A subclass calls Create to get a booster node
 * from NodesFactory and switch it to the state named for its type. Apply then stores the vehicle
 * and runs ConnectImpl. Each frame, Update centres the node on the vehicle and calls UpdateImpl.
 * Destroy returns the node to the factory and then runs DisconnectImpl. Update and Draw
 * dereference _vehicle and _node, so they need Create and Apply first and must not follow Destroy.
 */
using System.Collections.Generic;
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;

namespace BelviRen.Play.Boosters
{
    public abstract class Booster
    {
        /// <summary>
        /// Order matters: values below Count are the simple boosters Nitro through X2, StartX2 sits
        /// at 5, and values above StartX2 are the super boosters. Names and States are indexed by
        /// these numeric values.
        /// </summary>
        public enum Type
        {
            Nitro,
            Magnet,
            Doubleshot,
            X2,
            Count,
            StartX2,

            // superbooster
            SuperNitro,
            FirePower,
            MegaMagnet,
            ExtraKillScore
        }

        /// <summary>
        /// One entry per enum value in declaration order, ten in all. Super boosters reuse the name
        /// of their simple counterpart, and StartX2 reuses x2.
        /// </summary>
        public static readonly string[] Names =
        {
            "nitro",
            "magnet",
            "doubleshot",
            "x2",
            "count",
            "x2",
            "nitro",
            "doubleshot",
            "magnet",
            "x2"
        };

        protected static readonly string[] States =
        {
            "nitro",
            "magnet",
            "doubleshot",
            "x2",
            "count",
            "x2",                //Исользуется переключение x2 на Старте. x2 идёт 2-м раза в списке для правильного индекса картинки
            "nitro",
            "doubleshot",
            "magnet",
            "x2"
        };

        private readonly Type _type;

        protected PlayerVehicle _vehicle;

        protected Node _node;

        protected NodesFactory _nodesFactory;

        protected float _durationMultiplier = 1.0f;

        protected Booster(Type type)
        {
            _type = type;
        }

        /// <summary>
        /// Null by default; the super variants return the types they take the place of.
        /// </summary>
        public virtual List<Type> ReplaceList
        {
            get { return null; } 
        }

        public virtual bool Respawn
        {
            get { return false; } 
        }

        public Type BoosterType
        {
            get { return _type; }
        }

        public void SetDurationMultiplier(float multiplier)
        {
            _durationMultiplier = multiplier;
        }

        protected void Create(NodesFactory nodesFactory)
        {
            var state = States[(int) _type];

            _node = nodesFactory.CreateBoosterNode();
            _node.TransformModel.Scale = Vector2D.One;
            _node.StateMachine.Restart();
            _node.StateMachine.SendEvent(new ParamEvent<string>(state));

            _nodesFactory = nodesFactory;
        }

        public void Update(GameTime time)
        {
            // Vehicle position is scaled by 100, then half the vehicle size is added to reach its
            // centre. Example: position (2, 3) and size (40, 80) give (220, 340).
            _node.TransformModel.Position = new Vector2D
            {
                X = _vehicle.Position.X * 100.0f + _vehicle.Size.X * 0.5f,
                Y = _vehicle.Position.Y * 100.0f + _vehicle.Size.Y * 0.5f
            };
            _node.Update(time);
            UpdateImpl(time);
        }

        public virtual void Apply(PlayerVehicle vehicle)
        {
            _vehicle = vehicle;

            ConnectImpl();
        }

        protected virtual void ConnectImpl()
        {
        }

        protected virtual void DisconnectImpl()
        {
        }

        protected virtual void UpdateImpl(GameTime time)
        {
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);
        }

        public abstract bool IsFinished { get; }

        public abstract void Prolong();

        public virtual void Destroy()
        {
            // The node is switched to its empty state before it goes back to the factory.
            // DisconnectImpl runs last, after _node is null, so overrides must not use _node.
            _node.StateMachine.SendEvent(new ParamEvent<string>("empty"));

            _nodesFactory.DestroyBoosterNode(_node);

            _node = null;

            DisconnectImpl();
        }
    }

    public static class BoosterTypeExtensions
    {
        public static bool IsSimpleBooster(this Booster.Type boosterType)
        {
            // True only for Nitro, Magnet, Doubleshot and X2; Count and StartX2 are neither simple
            // nor super.
            return (int) boosterType < (int) Booster.Type.Count;
        }

        public static bool IsSuperBooster(this Booster.Type boosterType)
        {
            return (int) boosterType > (int) Booster.Type.StartX2;
        }

        public static Booster.Type GetSuperBooster(this Booster.Type boosterType)
        {
            // Only the four simple types have a super counterpart; any other value throws.
            switch (boosterType)
            {
                case Booster.Type.Nitro:
                    return Booster.Type.SuperNitro;
                case Booster.Type.Doubleshot:
                    return Booster.Type.FirePower;
                case Booster.Type.Magnet:
                    return Booster.Type.MegaMagnet;
                case Booster.Type.X2:
               		return Booster.Type.ExtraKillScore;
               	default:
                    throw new System.Exception(
                        string.Format("This booster doesn't have superbooster. Booster: {0}", boosterType));
            }
        }

        public static Booster.Type GetSimpleBooster(this Booster.Type boosterType)
        {
            // Inverse of GetSuperBooster; any value that is not a super type throws.
            switch (boosterType)
            {
                case Booster.Type.SuperNitro:
                    return Booster.Type.Nitro;
                case Booster.Type.FirePower:
                    return Booster.Type.Doubleshot;
                case Booster.Type.MegaMagnet:
                    return Booster.Type.Magnet;
                case Booster.Type.ExtraKillScore:
               		return Booster.Type.X2;
               	default:
                    throw new System.Exception(
                        string.Format("This booster doesn't have corresponding simple booster. Booster: {0}",
                            boosterType));
            }
        }
    }
}
