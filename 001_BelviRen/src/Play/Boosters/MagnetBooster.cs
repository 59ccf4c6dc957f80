/*
 * A timed booster that pulls powerups toward the magnet node on each frame. Create sets the
 * duration, the pull speed and the radius: the node is scaled by the car's magnet radius
 * multiplier, and the radius is derived from it in physics units. UpdateImpl finds the magnet
 * centre from the node's world position. Any powerup whose centre lies inside the circle gets a
 * fixed-size velocity toward that centre, plus the vehicle's own velocity. The magnet sound starts
 * on connect and stops on disconnect.
 */
using Microsoft.Xna.Framework;
using BelviRen.Play.Configs;
using BelviRen.Play.Powerups;
using Pulse;
using Pulse.Scene;

using System;

namespace BelviRen.Play.Boosters
{
    class MagnetBooster : TimedBooster
    {
        private PowerupManager _powerupManager;
        private PlayerVehicle _playerVehicle;

        private float _magnetRadius;
        private float _magnetSpeed;

        public MagnetBooster() 
            : base(Type.Magnet)
        {
        }

        public MagnetBooster(Type type)
            : base(type)
        {
        }

        public void Create(BoostersConfig.MagnetConfig config, int level, NodesFactory nodesFactory, PowerupManager powerupManager, PlayerVehicle playerVehicle)
        {
            Create(nodesFactory, GetBoosterDuration(config, level));
            _playerVehicle = playerVehicle;
            _powerupManager = powerupManager;
            // Speed is optional in the config, and when it is missing the pull speed falls back to
            // 15.
            _magnetSpeed = config.Speed != null ? (float)config.Speed : 15;

            var magnetRadiusMultiplier = _playerVehicle.InitalCarParams.MagnetRadiusMultiplier;
            _node.TransformModel.Scale = new Vector2D(magnetRadiusMultiplier, magnetRadiusMultiplier);
            // e.g. a node 200 wide with multiplier 1.5 gives 200 × 0.5 × 1.5 × 0.01 = 1.5.
            _magnetRadius = _node.BoundingRect.Width * 0.5f * magnetRadiusMultiplier * 0.01f;
        }
                
        protected virtual float GetBoosterDuration(BoostersConfig.MagnetConfig config, int level)
        {
            return config.Duration + config.IncreaseByLevel * (level - 1);
        }

        protected override void ConnectImpl()
        {
            base.ConnectImpl();
            GameSounds.PlayMagnetBoost();
        }

        protected override void UpdateImpl(Pulse.GameTime time)
        {
            Vector2 magnetCenter = GetCenter(_node);

            foreach (var powerup in _powerupManager.Powerups)
            {
                Vector2 powerupCenter = GetCenter(powerup);

                if (IsPowerupWithinMagnet(powerupCenter, magnetCenter))
                {
                    var magnetVelocity = CaclulatePowerupMagnetVelocity(powerupCenter, magnetCenter);

                    // Adding the vehicle's velocity makes the pull relative to the moving car, so
                    // powerups close in even while it drives.
                    var vehicleVelocity = _playerVehicle.Body.GetLinearVelocity();
                    Vector2 velocity = magnetVelocity + vehicleVelocity;

                    powerup.Body.SetLinearVelocity(velocity);
                }
            }

            base.UpdateImpl(time);
        }

        private Vector2 GetCenter(BelviRen.Common.Portable.Play.PhysicsSystem.IMeasurable measurableObject)
        {
            // Physics units: half the width is added in X and half the height is subtracted in Y
            // from Position.
            Vector2 centerCoordinates = new Vector2(measurableObject.Position.X + measurableObject.CollisionSize.X * 0.5f, measurableObject.Position.Y - measurableObject.CollisionSize.Y * 0.5f);
            return centerCoordinates;
        }

        private Vector2 GetCenter(Node node)
        {
            // Booster.Update places the node at the vehicle's centre, so its world position scaled
            // by 0.01 gives the magnet centre.
            Vector2 centerCoordinates = new Vector2(node.TransformModel.WorldPosition.X * 0.01f , node.TransformModel.WorldPosition.Y * 0.01f);
            return centerCoordinates;
        }

        private bool IsPowerupWithinMagnet(Vector2 powerupCenter, Vector2 magnetCenter)
        {
            // Squared distances avoid a square root, and only points strictly inside the radius
            // count.
            double distanceSquared = GetPowerOfTwo(powerupCenter.X - magnetCenter.X) + GetPowerOfTwo(powerupCenter.Y - magnetCenter.Y);
            double radiusSquared = GetPowerOfTwo(_magnetRadius);
            return distanceSquared < radiusSquared ? true : false;
        }

        private Vector2 CaclulatePowerupMagnetVelocity(Vector2 powerupCenter, Vector2 magnetCenter)
        {
            float dx = magnetCenter.X - powerupCenter.X;
            float dy = magnetCenter.Y - powerupCenter.Y;
            double denominator = Math.Sqrt(GetPowerOfTwo(dx) + GetPowerOfTwo(dy));
            float coef = (float)(_magnetSpeed / denominator);
            // The offset is normalised and scaled to _magnetSpeed, e.g. an offset of (3, 4) at
            // speed 15 gives (9, 12).
            return new Vector2(coef * dx, coef * dy);
        }

        private double GetPowerOfTwo(double x)
        {
            return x * x;
        }

        protected override void DisconnectImpl()
        {
            base.DisconnectImpl();
            GameSounds.StopMagnetBoost();
        }

    }
}
