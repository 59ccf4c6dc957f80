/*
 * A scrollable viewport node. Its content lives in a child ContentView whose position is the
 * negated content offset. Touch, move, up, cancel and wheel events become calls on a
 * ScrollBehavior, which reports new positions back through ChangePosition. Once a drag passes a
 * small distance threshold, the content gets a cancel event and is blocked so its children drop
 * the gesture. Optional scroll bars are sized, moved, shown while scrolling and hidden when the
 * behavior finishes, while a TapBehaviour receives the same events in local coordinates.
 */
using System;

using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Input;
using Pulse.Renderers;

namespace Pulse.Scene
{
    public class ScrollNode : Node
    {
        /// <summary>
        /// Last touch sample of the current drag. Null means no drag is in progress, so the scroll
        /// logic ignores move, up and cancel events. Deltas and elapsed time are measured from this
        /// sample to the next one.
        /// </summary>
        private Touch _prevTouch;

        private TapBehaviour _tapBehaviour;
        private ScrollBehavior _scrollBehavior;
        private IScrollBar _hBar;
        private IScrollBar _vBar;

        protected Node ContentView;
        /// <summary>
        /// Becomes true once the current drag has moved past MoveThreshold, and is cleared on every
        /// release or cancel.
        /// </summary>
        private bool _isScrolling = false;

        /// <summary>
        /// Squared distance (15 squared, 225), so it can be compared with dx * dx + dy * dy without
        /// taking a square root.
        /// </summary>
        private const float MoveThreshold = 15f * 15f;
        public const float DefaultWheelSensitivity = 1f;

        /// <summary>
        /// Multiplies each wheel delta before it is handed to the scroll behavior.
        /// </summary>
        public float WheelSensitivity = DefaultWheelSensitivity;
        /// <summary>
        /// Used only on an axis where the viewport is larger than the content; see UpdateAlignment.
        /// </summary>
        public HAlignment HAlignmentContent = HAlignment.Left;
        public VAlignment VAlignmentContent = VAlignment.Top;

        /// <summary>
        /// The scroll behavior is assigned before initialization, so its events are hooked up later
        /// in OnInitialize. The tap behaviour's setter hooks its events immediately.
        /// </summary>
        public ScrollNode(Game game, Size contentSize)
            : base(game, null)
        {
            IsTouchable = true;
            ContentView = new Node(game, null);
            ContentView.BoundingRect = new Rectangle(0, 0, contentSize.Width, contentSize.Height);
            AddChild(ContentView);

            TapBehaviour = new DefaultTapBehaviour();
            ScrollBehaviour = new BounceableScrollBehavior(FramePulse);
            // The tap behaviour uses the same squared threshold as drag detection.
            TapBehaviour.Threshold = MoveThreshold;
        }

        /// <summary>
        /// Raised with the new content offset every time ContentOffset is set, including positions
        /// produced by the scroll behavior.
        /// </summary>
        public event Action<Vector2D> Scroll;

        //game initialize node ready to work
        protected override void OnInitialize()
        {
            base.OnInitialize();
            // A node without its own bounds takes its parent's, and the touchable area defaults to
            // the bounds. Both must be settled before the bars and the scroll behavior read
            // BoundingRect.Size below.
            if(BoundingRect.Equals(Rectangle.Empty) && Parent != null)
            {
                BoundingRect = Parent.BoundingRect;
            }
            if(TouchableArea.Equals(Rectangle.Empty))
            {
                TouchableArea = BoundingRect;
            }
            UpdateScrollBarParams();
            InitScrollBehavior();
        }

        //Game DeInitialize node removed from game
        protected override void OnDeinitialize()
        {
            // Unsubscribes from the scroll behavior so it no longer moves this node's content.
            DeinitScrollBehavior();
            base.OnDeinitialize();
        }

        /// <summary>
        /// Items are added to ContentView, not to this node, so they move with the content offset;
        /// null is ignored.
        /// </summary>
        public void AddContent(Node item)
        {
            if(item != null)
            {
                ContentView.AddChild(item);
            }
        }

        public void RemoveContent(Node item, ComponentRemoveMode mode)
        {
            if(item != null)
            {
                ContentView.RemoveChild(item, mode);
            }
        }

     
        /// <summary>
        /// Although named a size, this is ContentView's full bounding rectangle. Setting an equal
        /// value does nothing. Otherwise the content is realigned, the bars are resized and the
        /// scroll behavior gets the new viewport and content sizes.
        /// </summary>
        public Rectangle ContentSize
        {
            get
            {
                return ContentView.BoundingRect;
            }
            set
            {
                if(!ContentView.BoundingRect.Equals(value))
                {
                    ContentView.BoundingRect = value;
                    UpdateAlignment();
                    UpdateScrollBarParams();
                    if(_scrollBehavior != null)
                    {
                        _scrollBehavior.SetParams(BoundingRect.Size, ContentView.BoundingRect.Size);
                    }
                }
            }
        }

        /// <summary>
        /// The offset is the negated ContentView position. An offset of (0, 40) places the content
        /// at (0, -40), scrolled 40 units along Y.
        /// </summary>
        public Vector2D ContentOffset
        {
            get
            {                
                return new Vector2D(-ContentView.TransformModel.Position.X, -ContentView.TransformModel.Position.Y);
            }

            set
            {
                ContentView.TransformModel.Position = new Vector2D(-value.X, -value.Y);
                UpdateScrollBars();
                if(Scroll != null)
                {
                    Scroll(value);
                }
            }
        }

        /// <summary>
        /// Method-group target for ChangePosition. Positions from the scroll behavior therefore go
        /// through the ContentOffset setter, which moves the bars and raises Scroll.
        /// </summary>
        private void SetContentOffset(Vector2D offset)
        {
            ContentOffset = offset;
        }

        public TapBehaviour TapBehaviour
        {
            get
            {
                return _tapBehaviour;
            }

            set
            {
                // Unhooks the previous behaviour so it cannot call back into this node after being
                // replaced.
                if(_tapBehaviour != null)
                {
                    _tapBehaviour.PointTouch -= this.OnPointTouch;
                    _tapBehaviour.PointTouchUp -= this.OnPointTouchUp;
                }

                _tapBehaviour = value;

                if(_tapBehaviour != null)
                {
                    _tapBehaviour.PointTouch += this.OnPointTouch;
                    _tapBehaviour.PointTouchUp += this.OnPointTouchUp;
                }
            }
        }

        /// <summary>
        /// Hooks for subclasses, called by the tap behaviour with a point in this node's local
        /// coordinates.
        /// </summary>
        protected virtual void OnPointTouch(Vector2D point)
        { }

        protected virtual void OnPointTouchUp(Vector2D point)
        { }

        protected override void ProcessEvent(Event e)
        {
            base.ProcessEvent(e);
            e.Ignore();
        }
            
        /// <summary>
        /// The event is tested against each touch event type. The scroll behavior handles it first,
        /// then the tap behaviour, and the event is accepted at the end in every case.
        /// </summary>
        protected override void OnTouch(AbstractTouchEvent e)
        {
            base.OnTouch(e);
            TouchEvent te = e as TouchEvent;
            MoveEvent me = e as MoveEvent;
            UpEvent ue = e as UpEvent;
            CancelTouchEvent ce = e as CancelTouchEvent;
            WheelEvent we = e as WheelEvent;         
            if(_scrollBehavior != null)
            {
                if(te != null)
                {
                    // A new press records the starting sample and the content position, and resets
                    // drag detection.
                    _prevTouch = e.Touch;
                    _scrollBehavior.Down(ContentView.TransformModel.Position);
                    _isScrolling = false;
                }
                else if(me != null)
                {
                    if(_prevTouch != null)
                    {
                        // Deltas and time run from the previous sample to this one and feed the
                        // behavior's step-by-step motion.
                        float deltaX = me.MoveTouch.Location.X - _prevTouch.Location.X;
                        float deltaY = me.MoveTouch.Location.Y - _prevTouch.Location.Y;
                        float diffTime = me.MoveTouch.Time - _prevTouch.Time;
                        if(IsInPoint(me.MoveTouch.Location))
                        {
                            if(!_isScrolling)
                            {
                                // The distance from me.Touch to me.MoveTouch decides whether a
                                // drag has begun. With dx = 10 and dy = 12 the squared length is
                                // 244, which is over 225, so scrolling starts.
                                Point cMove = me.Touch.Location;
                                Point cPrv = me.MoveTouch.Location;
                                float dx = cMove.X - cPrv.X;
                                float dy = cMove.Y - cPrv.Y;
                                _isScrolling = dx * dx + dy * dy > MoveThreshold;
                                if(_isScrolling)
                                {
                                    // Cancelling and blocking the content makes its children drop
                                    // the touch they received as a press, so a drag does not also
                                    // trigger them.
                                    ContentView.SendEvent(new CancelTouchEvent(me.Touch));
                                    ContentView.BlockEvents = true;
                                    ShowScrollBars();
                                }
                            }

                            _scrollBehavior.Move(ContentView.TransformModel.Position, deltaX, deltaY, diffTime);
                            _prevTouch = me.MoveTouch;
                        }
                        else
                        {
                            // A move that leaves the node ends the gesture as if it were released
                            // there, and the content is unblocked.
                            _scrollBehavior.Up(ContentView.TransformModel.Position, deltaX, deltaY, diffTime);
                            _isScrolling = false;
                            _prevTouch = null;
                            ContentView.BlockEvents = false;
                        }
                    }
                }
                else if(ue != null)
                {
                    if(_prevTouch != null)
                    {
                        float deltaX = ue.UpTouch.Location.X - _prevTouch.Location.X;
                        float deltaY = ue.UpTouch.Location.Y - _prevTouch.Location.Y;
                        float diffTime = ue.UpTouch.Time - _prevTouch.Time;
                        // Release hands the last step's deltas and time to the behavior, then
                        // resets the drag state and unblocks the content.
                        _scrollBehavior.Up(ContentView.TransformModel.Position, deltaX, deltaY, diffTime);
                        _prevTouch = null;
                        _isScrolling = false;
                        ContentView.BlockEvents = false;
                    }
                }
                else if(we != null)
                {
                    if(IsInPoint(we.Touch.Location))
                    {
                        // A wheel step aborts any drag and cancels touches inside the content
                        // before scrolling.
                        _prevTouch = null;
                        ContentView.SendEvent(new CancelTouchEvent(we.Touch));
                        ShowScrollBars();

                        // Both deltas start equal, and the direction plus which axis can scroll
                        // decide which one to clear. Example: a vertical wheel delta of 3, with
                        // content no taller than the viewport, gives deltaY 0 and deltaX 3, so the
                        // wheel scrolls horizontally. With any other direction both deltas stay
                        // set.
                        float deltaY = WheelSensitivity * we.WheelDelta;
                        float deltaX = deltaY;

                        if(we.Direction == Input.Direction.Vertical)
                        {
                            if(BoundingRect.Height >= ContentView.BoundingRect.Height)
                            {
                                deltaY = 0;
                            }
                            else
                            {
                                deltaX = 0;
                            }
                        }
                        else if(we.Direction == Input.Direction.Horizontal)
                        {
                            if(BoundingRect.Width >= ContentView.BoundingRect.Width)
                            {
                                deltaX = 0f;
                            }
                            else
                            {
                                deltaY = 0f;
                            }
                        }

                        // A Down followed by an Up with a time of 1 makes the behavior treat the
                        // wheel step as a short release with that displacement.
                        _scrollBehavior.Down(ContentView.TransformModel.Position);
                        _scrollBehavior.Up(ContentView.TransformModel.Position, deltaX, deltaY, 1);
                    }
                }
                else if(ce != null)
                {
                    if(_prevTouch != null)
                    {
                        // A cancelled drag is released with zero motion.
                        _scrollBehavior.Up(ContentView.TransformModel.Position, 0, 0, 0);
                        _prevTouch = null;
                        _isScrolling = false;
                        ContentView.BlockEvents = false;
                    }
                }
            }

            if(_tapBehaviour != null)
            {
                if(te != null)
                {
                    // Tap coordinates are converted from world space to this node's local space
                    // before being passed on.
                    Vector2D to = new Vector2D(e.Touch.Location);
                    Vector2D cs = TransformWorldToLocal(to);
                    _tapBehaviour.OnDown(cs);                    
                }
                else if(me != null)
                {
                    Vector2D to = new Vector2D(me.Touch.Location);
                    Vector2D tco = TransformWorldToLocal(to);

                    Vector2D tn = new Vector2D(me.MoveTouch.Location);
                    Vector2D tct = TransformWorldToLocal(tn);

                    _tapBehaviour.OnMove(tco, tct);
                }
                else if(ue != null)
                {
                    Vector2D to = new Vector2D(ue.UpTouch.Location);
                    Vector2D cso = TransformWorldToLocal(to);                
                    _tapBehaviour.OnUp(cso);                    
                }
                else if(ce != null)
                {
                    // A cancel is reported to the tap behaviour as an up at the cancel location.
                    Vector2D to = new Vector2D(ce.Touch.Location);
                    Vector2D cso = TransformWorldToLocal(to);    
                    _tapBehaviour.OnUp(cso);
                }
            }

            e.Accept();
        }
            
        /// <summary>
        /// Replacing the behavior unsubscribes the old one. The new one is given sizes and
        /// subscribed now only if the node is already initialized; otherwise OnInitialize does it.
        /// </summary>
        public ScrollBehavior ScrollBehaviour
        {
            get
            {
                return _scrollBehavior;
            }

            set
            {
                DeinitScrollBehavior();
                _scrollBehavior = value;
                if(IsInitialized)
                {

                    InitScrollBehavior();
                }
            }
        }

        private void DeinitScrollBehavior()
        {
            if(_scrollBehavior != null)
            {
                _scrollBehavior.ChangePosition -= SetContentOffset;
                _scrollBehavior.ScrollFinished -= OnScrollFinished;
            }
        }

        private void InitScrollBehavior()
        {
            if(_scrollBehavior != null)
            {
                // Sizes are passed before subscribing, so the behavior works from the current
                // viewport and content.
                _scrollBehavior.SetParams(BoundingRect.Size, ContentView.BoundingRect.Size);
                _scrollBehavior.ChangePosition += SetContentOffset;
                _scrollBehavior.ScrollFinished += OnScrollFinished;
            }
        }

        /// <summary>
        /// Rounds the content position to whole units when scrolling ends. It writes ContentView's
        /// position directly, so Scroll is not raised and the bars are not moved for this step.
        /// </summary>
        private void OnScrollFinished()
        {
            ContentView.TransformModel.Position = new Vector2D((float)Math.Round(ContentView.TransformModel.Position.X),
                (float)Math.Round(ContentView.TransformModel.Position.Y));
            HideScrollBars();
        }

        /// <summary>
        /// Assigning a bar after initialization sizes and positions it at once; before that,
        /// OnInitialize does it.
        /// </summary>
        public IScrollBar HorizontalBar
        {
            get
            {
                return _hBar;
            }
            set 
            {
                _hBar = value;
                if(IsInitialized)
                {
                    UpdateScrollBarParams();
                }
            }
        }

        public IScrollBar VerticalBar
        {
            get
            {
                return _vBar;
            }
            set 
            {
                _vBar = value;
                if(IsInitialized)
                {
                    UpdateScrollBarParams();
                }
            }
        }

        /// <summary>
        /// Both bars are optional, and each receives the raw ContentView position, not the content
        /// offset.
        /// </summary>
        private void UpdateScrollBars()
        {
            if(_hBar != null)
            {
                _hBar.UpdatePosition(ContentView.TransformModel.Position);
            }

            if(_vBar != null)
            {
                _vBar.UpdatePosition(ContentView.TransformModel.Position);
            }
        }

        private void ShowScrollBars()
        {
            if(_hBar != null)
            {
                _hBar.Show();
            }

            if(_vBar != null)
            {
                _vBar.Show();
            }
        }

        private void HideScrollBars()
        {
            if(_hBar != null)
            {
                _hBar.Hide();
            }

            if(_vBar != null)
            {
                _vBar.Hide();
            }
        }

        /// <summary>
        /// Called whenever the viewport or content size may have changed, so each bar gets both
        /// sizes and the current position.
        /// </summary>
        private void UpdateScrollBarParams()
        {
            if(_hBar != null)
            {
                _hBar.UpdateSize(BoundingRect.Size, ContentView.BoundingRect.Size);
                _hBar.UpdatePosition(ContentView.TransformModel.Position);
            }

            if(_vBar != null)
            {
                _vBar.UpdateSize(BoundingRect.Size, ContentView.BoundingRect.Size);
                _vBar.UpdatePosition(ContentView.TransformModel.Position);
            }
        }

        /// <summary>
        /// Acts only on an axis where the viewport is larger than the content; the other axis keeps
        /// its current offset. The offsets are negative, which moves the content right or down.
        /// </summary>
        private void UpdateAlignment()
        {
            bool needSetOffset = false;
            Vector2D vector = ContentOffset;

            if(BoundingRect.Height > ContentView.BoundingRect.Height)  
            {
                needSetOffset = true;
                switch(VAlignmentContent)
                {
                    case VAlignment.Bottom:
                        vector.Y = -(BoundingRect.Height - ContentView.BoundingRect.Height);
                        break;
                    case VAlignment.Center:
                        // Unary minus applies before the shift, so the halving rounds down. A
                        // viewport of 100 and content of 61 give -39 >> 1 = -20.
                        vector.Y = -(BoundingRect.Height - ContentView.BoundingRect.Height) >> 1;
                        break;
                    default:
                        vector.Y = 0;
                        break;
                }                
            }

            if(BoundingRect.Width > ContentView.BoundingRect.Width)
            {
                needSetOffset = true;
                switch(HAlignmentContent)
                {
                    case HAlignment.Right:
                        vector.X = -(BoundingRect.Width - ContentView.BoundingRect.Width);
                        break;
                    case HAlignment.Center:
                        vector.X = -(BoundingRect.Width - ContentView.BoundingRect.Width) >> 1;
                        break;
                    default:
                        vector.X = 0;
                        break;
                }
            }

            // ContentOffset is set only when an axis was aligned, and setting it also updates the
            // bars and raises Scroll.
            if(needSetOffset)
            {
                ContentOffset = vector;
            }
        }
    }
}
