/*
 * Animates a wheel node's angle in three phases run from frame updates: a linear speed-up, a
 * constant-speed spin, and a deceleration that lands on a requested angle. WheelSpinAction is the
 * action the scene runs, and it hands each frame to whichever BaseSpinAction sits in ActiveAction.
 * The accelerating phase replaces itself with a constant spin once full speed is reached, and
 * StopWheel installs the slowdown and waits for Done. The file also holds the operation that shows
 * the spin-to-win screen under fog, and the wheel's configuration.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Pulse;
using Pulse.Actions;
using Pulse.Scene;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Social.Utils;
using BelviRen.Utils;

namespace BelviRen.Common
{
    /// <summary>
    /// One phase of the wheel motion; angles wrap at 360, so Velocity and Acceleration are degrees
    /// per unit of the time values passed to Update.
    /// </summary>
    internal abstract class BaseSpinAction
    {
        protected readonly Node Wheel;

        private bool _initialized;
        public double Velocity;
        protected double Acceleration;

        protected BaseSpinAction(Node wheel, double acceleration = 0, double velocity = 0)
        {
            Wheel = wheel;
            Acceleration = acceleration;
            Velocity = velocity;
        }

        /// <summary>
        /// DoInitialize runs once, on the first call and with that call's elapsed time, before
        /// InnerUpdate; a true result means the phase has finished.
        /// </summary>
        public bool Update(float elapsedtime, float lastupdatetime)
        {
            if (!_initialized)
            {
                _initialized = true;
                DoInitialize(elapsedtime);
            }
            return InnerUpdate(elapsedtime, lastupdatetime);
        }

        protected virtual void DoInitialize(float alapsedtime)
        {}

        protected abstract bool InnerUpdate(float elapsedtime, float lastupdatetime);

        /// <summary>
        /// Constant-acceleration displacement v*t + a*t²/2: with Velocity 2, Acceleration 0 and t
        /// 16 it gives 32 degrees.
        /// </summary>
        protected float GetAngleChange(float lastupdatetime)
        {
            var result = (float)(Velocity*lastupdatetime + Acceleration*lastupdatetime*lastupdatetime/2);
            return result;
        }

        public virtual double GetVelocity()
        {
            return Velocity;
        }
    }

    internal class AcceleratingSpinAction : BaseSpinAction
    {
        private readonly WheelSpinAction _parent;
        private readonly double _fullSpeed;

        public AcceleratingSpinAction(WheelSpinAction parent, Node wheel, double fullSpeed, double acceleratingTime)
            : base(wheel)
        {
            _parent = parent;
            _fullSpeed = fullSpeed;
            // Speed rises linearly from zero, so for fullSpeed 0.6 over 600 time units the
            // acceleration is 0.001.
            Acceleration = fullSpeed/acceleratingTime;
        }

        protected override bool InnerUpdate(float elapsedtime, float lastupdatetime)
        {
            // Velocity is raised before the angle step, so GetAngleChange adds the acceleration
            // term on top of the new speed.
            var newVel = Velocity + Acceleration*lastupdatetime;
            Velocity = newVel;

            // The parent swaps in a constant phase at exactly fullSpeed, but this phase still
            // moves the wheel for the current frame.
            if (Velocity >= _fullSpeed)
            {
                _parent.ActiveAction = new SimpleSpinAction(Wheel, _fullSpeed);
            }

            Wheel.TransformModel.Angle = (Wheel.TransformModel.Angle + GetAngleChange(lastupdatetime))%360;

            return false;
        }
    }

    /// <summary>
    /// Acceleration is zero, so each frame adds Velocity times the frame time; it never reports
    /// completion.
    /// </summary>
    internal class SimpleSpinAction : BaseSpinAction
    {
        public SimpleSpinAction(Node wheel, double velocity) : base(wheel, 0, velocity)
        {}

        protected override bool InnerUpdate(float elapsedtime, float lastupdatetime)
        {
            Wheel.TransformModel.Angle = (Wheel.TransformModel.Angle + GetAngleChange(lastupdatetime))%360;

            return false;
        }
    }

    /// <summary>
    /// Angles are computed from the angle and time captured at the first update, not accumulated
    /// per frame.
    /// </summary>
    internal class SlowDownSpinAction : BaseSpinAction
    {
        private readonly float _targetAngle;
        private readonly int _fullSpinsBeforeStop;

        private float _slowdownStart;
        private float _angleDiff;
        private float _initialAngle;
        private float _lastAngleChange;
        private double _currentVelocity;
        private bool _reversed;

        public SlowDownSpinAction(Node wheel, double initialVelocity, float targetAngle, int fullSpinsBeforeStop)
            : base(wheel, 0, initialVelocity)
        {
            _targetAngle = targetAngle;
            _fullSpinsBeforeStop = fullSpinsBeforeStop;
        }

        public override double GetVelocity()
        {
            return _currentVelocity;
        }

        protected override void DoInitialize(float elapsedtime)
        {
            _slowdownStart = elapsedtime;
            _initialAngle = Wheel.TransformModel.Angle;
            // Total travel: 2 spins, target 90 and start 30 give 780 degrees.
            _angleDiff = 360*_fullSpinsBeforeStop + _targetAngle - _initialAngle;
            // From v² = 2·a·d with final speed zero: Velocity 0.5 over 780 degrees gives about
            // -0.00016, stopping after 2·780/0.5 = 3120 time units.
            Acceleration = -(Velocity*Velocity)/2/_angleDiff;
        }

        protected override bool InnerUpdate(float elapsedtime, float lastupdatetime)
        {
            // Velocity keeps the starting speed that GetAngleChange needs, so the current speed is
            // kept apart for GetVelocity.
            _currentVelocity = Velocity + Acceleration*(elapsedtime - _slowdownStart);

            var angleChange = GetAngleChange(elapsedtime - _slowdownStart);

            // The displacement peaks when speed reaches zero and then shrinks, so the first
            // smaller value marks the stop; the positive check skips the first update, which has
            // no earlier value.
            if (!_reversed && _lastAngleChange > 0 && _lastAngleChange > angleChange)
            {
                _reversed = true;

                _lastAngleChange = 0;
            }

            if (_reversed)
            {
                // Snaps to the exact target, and every later call also lands here and returns
                // true.
                Wheel.TransformModel.Angle = _targetAngle;
                return true;
            }

            _lastAngleChange = angleChange;

            Wheel.TransformModel.Angle = (_initialAngle + angleChange)%360;

            return false;
        }
    }

    /// <summary>
    /// Once a phase reports completion the result is latched, and no phase is updated again.
    /// </summary>
    internal class WheelSpinAction : AbstractAction
    {
        private readonly Node _wheel;
        private bool _wheelUpdateResult;

        public WheelSpinAction(Node wheel, int timeToFullSpeed, double fullSpeed)
        {
            _wheel = wheel;
            ActiveAction = new AcceleratingSpinAction(this, wheel, fullSpeed, timeToFullSpeed);
        }

        public BaseSpinAction ActiveAction { get; set; }

        /// <summary>
        /// The slowdown starts from the running phase's Velocity field and targets angle + 1; the
        /// task completes the next time Done is raised.
        /// </summary>
        public async Task StopWheel(float angle, int fullSpinsBeforeStop)
        {
            ActiveAction = new SlowDownSpinAction(_wheel, ActiveAction.Velocity, angle + 1, fullSpinsBeforeStop);

            var task = EventHelper.TaskFromEvent(
                new Action<Action>(action => Done += action),
                new Action<Action>(action => Done -= action));

            await task.ConfigureAwait(false);
        }

        protected override bool Update(float elapsedtime, float lastupdatetime)
        {
            if (!_wheelUpdateResult)
            {
                _wheelUpdateResult = ActiveAction.Update(elapsedtime, lastupdatetime);
            }

            return _wheelUpdateResult;
        }
    }

    public class ShownSpinToWinOperation : BaseAsyncOperation
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TopPanel _topPanel;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IFoggingScreen _foggingScreen;
        private readonly SpinToWinConfig _config;
        private readonly ToastsSystem _toastSystem;
        private IAnalyticsService _analyticsService;

        public ShownSpinToWinOperation(IScreenShower screenShower, IFoggingScreen foggingScreen,
            TopPanel topPanel, MenuNodesFactory menuNodesFactory, IUserInfoHolder userInfoHolder,
            ToastsSystem toastSystem, ConfigProvider configProvider, IAnalyticsService analyticsService)
        {
            _screenShower = screenShower;
            _foggingScreen = foggingScreen;
            _topPanel = topPanel;
            _menuNodesFactory = menuNodesFactory;
            _userInfoHolder = userInfoHolder;
            _toastSystem = toastSystem;
            _analyticsService = analyticsService;
            _config = configProvider.Get<SpinToWinConfig>(KnownConfigs.Spin2Win.GetDescription());
        }

        /// <summary>
        /// The fog stays up while the controller's Show task runs and is disposed when the using
        /// block ends, even if Show throws.
        /// </summary>
        protected override async Task InternalExecute(System.Threading.CancellationToken token)
        {
            using (new FoggingShower(_foggingScreen))
            {
                await
                    new SpinToWinController(_screenShower, _menuNodesFactory, _topPanel,
                        _userInfoHolder,
                        _config, _toastSystem, _analyticsService, _userInfoHolder).Show();
            }
        }
    }

    public class SpinToWinConfig
    {
        public int SpinTimeMilliseconds = 700;
        public int SpinCost = 3;
        public SectorModel[] Wheel = new SectorModel[]
        {
            new SectorModel {Probability = 0.1, Value = 1, Description = "Booster time"},
            new SectorModel {Probability = 0.1, Value = 1, Description = "Continue"},
            new SectorModel {Probability = 0.002, Value = 50, Description = "{0} lives"},
            new SectorModel {Probability = 0.002, Value = 1000, Description = "{0} coins"},
            new SectorModel {Probability = 0.002, Value = 25, Description = "{0} gems"},
            new SectorModel {Probability = 0.1, Value = 1, Description = "Double score"},
            new SectorModel {Probability = 0.5, Value = 1, Description = "Quick start"},
            new SectorModel {Probability = 0.5, Value = 5, Description = "{0} lives"},
            new SectorModel {Probability = 0.5, Value = 250, Description = "{0} coins"},
            new SectorModel {Probability = 0.0001, Value = 5000, Description = "{0} gems"}
        };
    }

    public class SectorModel
    {
        public double Probability;
        public int Value;
        public string Description;
    }
}
