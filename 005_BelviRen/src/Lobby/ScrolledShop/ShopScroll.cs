/*
 * Drives momentum scrolling for the lobby shop and routes touches between its car and booster
 * sections. While a finger is down, ShopScrollBehavior listens to the frame pulse through
 * TouchedUpdate. In that phase it moves the content directly, damping motion past the edges, and
 * builds up a velocity. On release it switches to ScrollUpdate, which moves the content by that
 * velocity, damps it and springs the position back into range until it settles and
 * OnScrollFinished is raised. Down, Move and Up must arrive in that order, because _isScrolled
 * decides which of the two pulse handlers is subscribed.
 */
using Pulse;
using Pulse.Events;
using Pulse.Input;
using Pulse.Scene;


namespace BelviRen.Lobby.ScrolledShop
{
    public class ShopScrollBehavior : ScrollBehavior
    {
        /// <summary>
        /// Each switch between phases unsubscribes one of these handlers before subscribing the
        /// other.
        /// </summary>
        readonly WeakEventHandler<IFramePulse, ShopScrollBehavior, float> _touchedUpdate;
        readonly WeakEventHandler<IFramePulse, ShopScrollBehavior, float> _scrollUpdate;
        readonly IFramePulse _pulse;

        Size _scrollSize;
        Size _contentSize;
        float _frameDt;

        /// <summary>
        /// Current scroll offset, which settles within GetDelta() to 0 on each axis; its negation
        /// is what OnChangePosition receives.
        /// </summary>
        Vector2D _currPos;
        /// <summary>
        /// Used as a velocity in units per second: Move adds to it, TouchedUpdate halves it every
        /// frame, and Calculate adds it times dt to the position.
        /// </summary>
        Vector2D _acceleration;

        bool _horizontalScrolled;
        bool _verticalScrolled;



        /// <summary>
        /// True between Down and Up, or until Cancel, while TouchedUpdate is the subscribed
        /// handler.
        /// </summary>
        bool _isScrolled;

        /// <summary>
        /// Below this, velocity counts as stopped and the position may snap to an edge.
        /// </summary>
        const float AccelEps = 0.1f;

        public float SpringStiffness { get; set; }
        public float Damping { get; set; }
        public float Resistance { get; set; }
        public float ScrollThreshold { get; set; }

        public ShopScrollBehavior(IFramePulse pulse)
        {
            _pulse = pulse;

            SpringStiffness = 15.0f;
            Damping = 8.0f;
            Resistance = 200.0f;
            ScrollThreshold = 0.01f;


            _touchedUpdate = WeakEventHandler.Make<IFramePulse, ShopScrollBehavior, float>
                (pulse, 
                this, 
                (c, p) => c.TouchedUpdate(p), 
                (s, e) => s.FramePulsate -= e);

            _scrollUpdate = WeakEventHandler.Make<IFramePulse, ShopScrollBehavior, float>
                (pulse, 
                this, 
                (c, p) => c.ScrollUpdate(p), 
                (s, e) => s.FramePulsate -= e);

        }

        /// <summary>
        /// Halts motion at once: clears the velocity and detaches both handlers without raising
        /// OnScrollFinished.
        /// </summary>
        public override void Cancel()
        {
            _acceleration = Vector2D.Zero;

            _pulse.FramePulsate -= _scrollUpdate;
            _pulse.FramePulsate -= _touchedUpdate;
            _isScrolled = false;
        }

        /// <summary>
        /// A new touch ends any running fling: ScrollUpdate is detached, and clearing the velocity
        /// stops the content where it is.
        /// </summary>
        public override void Down(Vector2D position)
        {
            if (!_isScrolled)
            {
                _pulse.FramePulsate -= _scrollUpdate;
                _pulse.FramePulsate += _touchedUpdate;
                _isScrolled = true;
            }
            // reset Acceleration
            _acceleration = Vector2D.Zero;
        }

        /// <summary>
        /// Moves content by the finger delta, damped past the edges. Take Resistance 200 and
        /// content 2000 wide in an 800-wide view, giving a range of -1200..0. At position.X 50 with
        /// dx positive, r is 50 and the factor is (200-50)/200 = 0.75, so three quarters of the
        /// delta is applied.
        /// </summary>
        public override void Move(Vector2D position, float dx, float dy, float touchDt)
        {
            Vector2D delta = GetDelta();
            Vector2D resistance = Vector2D.Zero;

            // An axis whose content fits keeps a resistance of 0, so its delta is multiplied away.
            if (_horizontalScrolled)
                resistance.X = CalculateResistance(position.X, dx, delta.X, 0.0f);
            if (_verticalScrolled)
                resistance.Y = CalculateResistance(position.Y, dy, delta.Y, 0.0f);

            Vector2D delt = new Vector2D(dx, dy);
            Vector2D pos = position + delt * resistance;
            OnChangePosition(new Vector2D(-pos.X, -pos.Y));

            _currPos = new Vector2D(pos.X, pos.Y);

            // Turns the per-frame delta into a per-second velocity, using the last frame time from
            // TouchedUpdate clamped to at least 1. At a frame time of 16, a 4-unit move adds 250.
            float speed = 1000.0f / System.Math.Max(_frameDt, 1);
            Vector2D dir = delt * resistance * speed;
            _acceleration += dir;
        }

        /// <summary>
        /// The release's own dx, dy and dt are not used; the velocity built up in Move drives
        /// ScrollUpdate.
        /// </summary>
        public override void Up(Vector2D position, float dx, float dy, float dt)
        {
            if (_isScrolled)
            {

                _pulse.FramePulsate -= _touchedUpdate;
                _pulse.FramePulsate += _scrollUpdate;
                _isScrolled = false;
            }
        }

        void TouchedUpdate(float time)
        {
            _frameDt = time;
            _acceleration *= 0.5f; //friction
        }

        /// <summary>
        /// Runs every frame after release until Decelerate reports every scrollable axis settled,
        /// then detaches itself and signals completion.
        /// </summary>
        void ScrollUpdate(float time)
        {
            if (Decelerate(time))
            {
                _pulse.FramePulsate -= _scrollUpdate;
                OnScrollFinished();
            }
        }



        /// <summary>
        /// Must be called before scrolling. An axis scrolls only when the content is strictly
        /// larger than the view, and a non-scrolling axis has its offset reset to 0.
        /// </summary>
        public override void SetParams(Size scrollSize, Size contentSize)
        {
            _scrollSize = scrollSize;
            _contentSize = contentSize;
            _horizontalScrolled = contentSize.Width > scrollSize.Width;
            _verticalScrolled = contentSize.Height > scrollSize.Height;

            if (!_horizontalScrolled)
                _currPos.X = 0;
            if (!_verticalScrolled)
                _currPos.Y = 0;
        }

        /// <summary>
        /// Lowest allowed offset per axis: view size minus the larger of content and view size, so
        /// it is negative or 0, e.g. 800 - 2000 = -1200.
        /// </summary>
        Vector2D GetDelta()
        {
            int cw = _contentSize.Width < _scrollSize.Width ? _scrollSize.Width : _contentSize.Width;
            int ch = _contentSize.Height < _scrollSize.Height ? _scrollSize.Height : _contentSize.Height;

            return new Vector2D(
                _scrollSize.Width, _scrollSize.Height) - new Vector2D(cw, ch);
        }

        /// <summary>
        /// Factor from 1 down to 0 that shrinks motion pushing further outside [min, max]. Motion
        /// inside the range or back toward it gets 1, and an overshoot of Resistance or more gets
        /// 0.
        /// </summary>
        float CalculateResistance(float v, float direction, float min, float max)
        {
            float r;
            if (v > max && direction > 0.0f)
                r = v - max;
            else if (v < min && direction < 0.0f)
                r = min - v;
            else
                return 1.0f;

            return Resistance > r ? (Resistance - r) / Resistance : 0.0f;
        }

        /// <summary>
        /// Advances one axis by dt seconds and returns true while it is still moving. The velocity
        /// is damped toward 0 (with Damping 8 and dt 0.016 it keeps 87.2 percent) and reduced
        /// further if it points out of range. It is then added to the position, and a position
        /// outside [min, max] is pulled back by stiffness × dt of its overshoot.
        /// </summary>
        bool Calculate(ref float pos, ref float accel, float min, float max, float dt)
        {
            float resistance = CalculateResistance(pos, accel, min, max);
            accel = CalculateSpring(accel, 0, 0, Damping, dt) * resistance;

            pos += accel * dt;

            float newPos = CalculateSpring(pos, min, max, SpringStiffness, dt);
            float offset = pos - newPos;
            // Leaves pos equal to newPos; offset is kept to tell how far the spring still pulled.
            pos -= offset;


            // trick for overscroll
            if (System.Math.Abs(accel) < AccelEps)
            {
                // Once the velocity is below AccelEps, the axis stops if it is at 0 or at min,
                // snapping exactly. It also stops if the spring no longer moves it, which holds
                // anywhere inside the range.
                if (System.Math.Abs(pos) < AccelEps)
                {
                    pos = 0;
                    accel = 0;
                    return false;
                }
                if (System.Math.Abs(min - pos) < AccelEps)
                {
                    pos = min;
                    accel = 0;
                    return false;
                }
                if (System.Math.Abs(offset) < AccelEps)
                {
                    return false;
                }
            }

            return true;

        }

        /// <summary>
        /// Moves v toward t by the fraction dt × stiffness; with stiffness 15 and dt 0.016, an
        /// overshoot of 100 shrinks to 76.
        /// </summary>
        float Spring(float v, float t, float stiffness, float dt)
        {
            float d = t - v;
            return v + d * dt * stiffness;
        }

        /// <summary>
        /// Springs only outside [min, max] and returns v unchanged inside; with min = max = 0 it
        /// damps any nonzero value toward 0.
        /// </summary>
        float CalculateSpring(float v, float min, float max, float stiffness, float dt)
        {
            if (v > max)
                return Spring(v, max, stiffness, dt);
            else if (v < min)
                return Spring(v, min, stiffness, dt);

            return v;
        }

        /// <summary>
        /// Steps each scrollable axis on a copy of _currPos and notifies only if the position
        /// changed. It returns true once neither axis reports motion; a non-scrolling axis counts
        /// as stopped.
        /// </summary>
        bool Decelerate(float dt)
        {
            Vector2D currPos = _currPos;
            Vector2D delta = GetDelta();
            // Frame time is clamped to at least 1 and divided by 1000 for Calculate.
            dt = System.Math.Max(dt, 1);
            bool xStopped = false;
            bool yStopped = false;

            if (_horizontalScrolled)
                xStopped = Calculate(ref currPos.X, ref _acceleration.X, delta.X, 0.0f, dt / 1000.0f);
            if (_verticalScrolled)
                yStopped = Calculate(ref currPos.Y, ref _acceleration.Y, delta.Y, 0.0f, dt / 1000.0f);

            if (_currPos.X != currPos.X || _currPos.Y != currPos.Y)
            {
                _currPos = new Vector2D(currPos.X, currPos.Y);
                OnChangePosition(_currPos * -1);
            }

            return !(xStopped || yStopped);
        }
    }

    /// <summary>
    /// Shop scroll node that decides, per gesture, whether touches go through the scroll prediction
    /// handler or are passed on unchanged.
    /// </summary>
    public class ShopScrollNode : ScrollNode
    {
        readonly BelviRen.Lobby.Shop.ScrollPredictionHandler _scrollPredictionHandler;
        Node _boostersNode;
        Node _carsNode;
        Node _top;
        TouchEvent _touchEvent;
        bool _isCarEvent;
        /// <summary>
        /// The scroll size comes from the default parallel projection, so the prediction threshold
        /// scales with its width.
        /// </summary>
        public ShopScrollNode(Game game, Size contentSize) : base(game, contentSize)
        {
            Size scrollSize = new Size(
                (int)game.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Width,
                (int)game.RenderSupport.DefaultProjectionState.Description.ParallelProjection.Height);
            _scrollPredictionHandler = new Lobby.Shop.ScrollPredictionHandler(scrollSize);
        }

        /// <summary>
        /// Caches the booster and car sections by id among the content's direct children, plus the
        /// car section's top tile, which DispatchEvent uses to trim the car touch area.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            foreach (BaseNode bn in ContentView.Children)
            {
                Node n = bn as Node;
                if (n.Id == "boostersall")
                {
                    _boostersNode = n;

                }
                if (n.Id == "carsScene")
                {
                    _carsNode = n;
                    _top = _carsNode.FindById<Node>("topTile");
                }
            }
        }

        /// <summary>
        /// For a wrapped event, the inner event goes straight to the base. Any other event goes
        /// through the prediction handler and is forwarded only if a not yet accepted event comes
        /// back, so small moves and long touches stop here.
        /// </summary>
        protected override void OnTouch(AbstractTouchEvent e)
        {
            TouchEventWrapper wrapper = e as TouchEventWrapper;
            if (wrapper != null)
            {
                base.OnTouch(wrapper.WrappedEvent);
                return;
            }

            AbstractTouchEvent newE = _scrollPredictionHandler.Handle(e);
            if (newE != null && !newE.IsAccepted)
            {
                base.OnTouch(newE);
                return;
            }
        }
        /// <summary>
        /// Each initial touch records whether it landed in the car area below the top tile.
        /// Gestures that start there are dispatched unchanged, and accepted first if the cars node
        /// is not touchable. All other touch events, including those over the boosters, are
        /// dispatched wrapped, so OnTouch forwards them without prediction.
        /// </summary>
        public override void DispatchEvent(Event e)
        {
            AbstractTouchEvent abstractEvent = e as AbstractTouchEvent;
            MoveEvent move = e as MoveEvent;
            UpEvent up = e as UpEvent;
            TouchEvent touch = e as TouchEvent;
            if (up != null)
            {
                // Cleared before the checks below, so the up event itself is dispatched wrapped.
                _touchEvent = null;
                _isCarEvent = false;
            }
            if (touch != null)
            {
                _touchEvent = touch;
                Vector2D pos = new Vector2D(_touchEvent.Touch.Location.X, _touchEvent.Touch.Location.Y) - _carsNode.TransformModel.WorldPosition;
                // Cars touchable area moved down and shortened by the top tile's height, compared
                // against the touch relative to the cars node's world position.
                Rectangle rect = new Rectangle(_carsNode.TouchableArea.X, _carsNode.TouchableArea.Y + _top.BoundingRect.Height, _carsNode.TouchableArea.Width, _carsNode.TouchableArea.Height - _top.BoundingRect.Height);
                if (rect.Contains(new Point((int)pos.X, (int)pos.Y)))
                {
                    _isCarEvent = true;
                }
            }
            
            if (abstractEvent != null)
            {
                Touch t = abstractEvent.Touch;
                if (move != null)
                    t = move.MoveTouch;

                if (_touchEvent != null && _isCarEvent)
                {
                    if (!_carsNode.IsTouchable)
                        e.Accept();
                    base.DispatchEvent(e);
                    return;
                }

                if (_touchEvent != null)
                {
                    Vector2D pos = new Vector2D(_touchEvent.Touch.Location.X, _touchEvent.Touch.Location.Y) - _boostersNode.TransformModel.WorldPosition;
                    if (_boostersNode.TouchableArea.Contains(new Point((int)pos.X, (int)pos.Y)))
                    {
                        TouchEventWrapper tw = new TouchEventWrapper(abstractEvent.Touch);
                        tw.WrappedEvent = abstractEvent;
                        base.DispatchEvent(tw);
                        return;
                    }
                }

            }
            AbstractTouchEvent abTouchEvent = e as AbstractTouchEvent;
            if (abTouchEvent != null)
            {
                TouchEventWrapper tw = new TouchEventWrapper(abTouchEvent.Touch);
                tw.WrappedEvent = abTouchEvent;
                base.DispatchEvent(tw);
            }

        }
    }
}
