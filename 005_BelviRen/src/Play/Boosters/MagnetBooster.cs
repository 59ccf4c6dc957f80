/*
 * Pulls powerups toward the player while active. Create sizes the booster node by the car's magnet
 * radius multiplier, derives a physics radius from it, and builds a kinematic circular sensor body
 * that carries this booster as user data. Powerups reported through OnCollide join a captured set.
 * Each UpdateImpl moves the sensor to the node's centre and sets every captured powerup's velocity
 * toward it. Powerups leave the set when the manager reports them destroyed, and Destroy
 * unsubscribes, clears the set and removes the body.
 */
using System;
using System.Collections.Generic;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Pulse;
using Pulse.Scene;
using BelviRen.Common.Portable.Play.PhysicsSystem;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Powerups;

namespace BelviRen.Play.Boosters
{
	internal class MagnetBooster : TimedBooster, ICollidable
    {
		private PowerupManager _powerupManager;
        private PlayerVehicle _playerVehicle;
	    private float _magnetRadius;
	    private float _magnetSpeed;
        private Physics _physics;
        private HashSet<Powerup> _capturedPowerups;
        private Body _body;

        public MagnetBooster()
            : base(Type.Magnet)
        {
        }

        public MagnetBooster(Type type)
            : base(type)
        {
        }

        public void Create(Physics physics, BoostersConfig.MagnetConfig config, int level, NodesFactory nodesFactory, PowerupManager powerupManager, PlayerVehicle playerVehicle)
        {
            Create(nodesFactory, GetBoosterDuration(config, level));

            _playerVehicle = playerVehicle;
            _powerupManager = powerupManager;
            // A Speed missing from the config falls back to 15.
            _magnetSpeed = config.Speed ?? 15.0f;
            
            float curveRadiusMultiplier = _playerVehicle.InitalCarParams.MagnetRadiusMultiplier;
            _node.TransformModel.Scale = new Vector2D(curveRadiusMultiplier, curveRadiusMultiplier);
            // Half the node width gives the radius in pixels, which is scaled by the multiplier
            // and by 0.01 into physics units. Example: width 200 and multiplier 1.5 give 1.5.
            _magnetRadius = _node.BoundingRect.Width * 0.5f * curveRadiusMultiplier * 0.01f;

            _physics = physics;
            _body = CreateMagnetBody();

            _capturedPowerups = new HashSet<Powerup>();

            _powerupManager.OnPowerupDestroyed += PowerupDestroyed;
        }

        private void PowerupDestroyed(Powerup powerup)
        {
            _capturedPowerups.Remove(powerup);
        }

		private Body CreateMagnetBody()
		{
		    // The body is kinematic, so it is moved by SetTransform rather than by forces. It is a
		    // sensor, so it reports overlaps without pushing powerups. Sleep is disabled so it
		    // keeps reporting while it moves.
		    var bodyDef = new BodyDef
		    {
		        type = BodyType.Kinematic,
                allowSleep = false,
                fixedRotation = true,
                bullet = true,
                position = GetCenter(_node)
		    };

            var fixtureDef = new FixtureDef
            {
                shape = new CircleShape { _radius = _magnetRadius },
                density = 1.0f,
                friction = 0.0f,
                restitution = 1.0f,
                isSensor = true
            };

		    var body = _physics.CreateBody(bodyDef);

            body.CreateFixture(fixtureDef);

            body.SetLinearDamping(0.0f);
            body.ResetMassData();
            body.SetUserData(this);

		    return body;
		}

	    protected override void UpdateImpl(GameTime time)
	    {
	        var magnetCenter = GetCenter(_node);
	        _body.SetTransform(magnetCenter, 0.0f);

	        // The set holds each powerup once, so repeated contacts add no duplicates.
	        foreach (var powerup in _capturedPowerups)
	            powerup.Body.SetLinearVelocity(CaclulatePowerupVelocity(powerup, magnetCenter));

            base.UpdateImpl(time);
	    }

	    private Vector2 CaclulatePowerupVelocity(Powerup powerup, Vector2 magnetCenter)
	    {
	        // Adding the player's own velocity keeps the pull relative to the moving car.
	        return CaclulatePowerupTargetVelocity(powerup, magnetCenter) + _playerVehicle.Body.GetLinearVelocity();
	    } 

        private Vector2 CaclulatePowerupTargetVelocity(Powerup powerup, Vector2 magnetCenter)
        {
			var powerupCenter = GetCenter(powerup);

		    // dy holds the X difference and dx the Y difference. Scaling both by speed over
		    // distance gives a vector of length _magnetSpeed pointing at the magnet. Example:
		    // magnet at (3, 4) and powerup at the origin give distance 5, coefficient 3 and
		    // velocity (9, 12).
		    var dy = magnetCenter.X - powerupCenter.X;
		    var dx = magnetCenter.Y - powerupCenter.Y;

			var distance = Math.Sqrt(GetPowerOfTwo(dy) + GetPowerOfTwo(dx));
			var coef = (float)(_magnetSpeed / distance);

		    return new Vector2(coef*dy, coef*dx);
		}

	    private static Vector2 GetCenter(IMeasurable measurableObject)
	    {
	        // Position is treated as a corner: half the collision width is added to X and half the
	        // height is subtracted from Y.
	        return new Vector2(measurableObject.Position.X + measurableObject.CollisionSize.X*0.5f,
	            measurableObject.Position.Y - measurableObject.CollisionSize.Y*0.5f);
	    }

	    private double GetPowerOfTwo(double x)
	    {
	        return x * x;
	    }

        protected virtual float GetBoosterDuration(BoostersConfig.MagnetConfig config, int level)
        {
            return config.Duration + config.IncreaseByLevel * (level - 1);
        }

		private static Vector2 GetCenter(BaseNode node)
		{
			// Node world positions are scaled by 0.01, the same pixel-to-physics factor used for
			// the radius.
			return new Vector2(node.TransformModel.WorldPosition.X * 0.01f, node.TransformModel.WorldPosition.Y * 0.01f);
		}

		protected override void ConnectImpl()
        {
            base.ConnectImpl();
            GameSounds.PlayMagnetBoost();
        }

        protected override void DisconnectImpl()
        {
            base.DisconnectImpl();
            GameSounds.StopMagnetBoost();
        }

		public override void Destroy()
		{
		    // Base Destroy runs DisconnectImpl, which stops the magnet sound, before the
		    // subscription and body are torn down.
		    base.Destroy();

		    _powerupManager.OnPowerupDestroyed -= PowerupDestroyed;
            _capturedPowerups.Clear();
		    _physics.DestroyBody(_body);
		}

		public void OnCollide(ICollidable other, Vector2D normal)
		{
            var powerup = other as Powerup;

		    if (powerup == null)
		        return;

            _capturedPowerups.Add(powerup);
		}
    }
}
