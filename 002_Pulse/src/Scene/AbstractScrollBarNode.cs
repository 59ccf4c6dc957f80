/*
 * Scroll bar whose visibility follows its style, the overflow of content along its direction, and
 * a fade-out action. UpdateSize stores the viewport and content sizes, passes them to the subclass
 * through UpdateScrollBarParams and, for DependsContent, shows the bar only when content
 * overflows. Show and Hide only act under DependsContent: Hide runs HideAction through the
 * activator, and that action's Done handler sets Visible to false. Show ends any unfinished hide
 * before making the bar visible again.
 */
using System;
using Pulse.Actions;
using Pulse.Actions.Interval;

namespace Pulse.Scene
{
    public abstract class AbstractScrollBarNode : Node, IScrollBar
    {
        /// <summary>
        /// Duration passed to CreateDefaultHideAnimation by the constructor; changing it only
        /// affects nodes created afterwards.
        /// </summary>
        public static int DefaultHideAnimDuration = 330;

        /// <summary>
        /// Runs HideAction on Hide; Show ends it and clears it so an interrupted fade cannot
        /// finish.
        /// </summary>
        private readonly ActionActivator _activator;
        private AbstractAction _hideAction;
        private readonly Direction _direction;
        private Size _viewPortSize;
        private Size _contentSize;

        protected AbstractScrollBarNode(Game game, Content.IContentManager manager, Direction direction)
            : base(game, manager)
        {
            _direction = direction;
            _activator = new ActionActivator(game);
            // Going through the HideAction setter subscribes SetInvisible to the action's Done
            // event.
            HideAction = CreateDefaultHideAnimation(this, DefaultHideAnimDuration);
            Effect = new Graphics.ColorModulation(RenderSupport);
        }

        public ScrollBarStyle Style
        {
            get;
            set;
        }

        private void SetInvisible()
        {
            Visible = false;
        }

        public Direction Direction
        {
            get
            {
                return _direction;
            }
        }

        /// <summary>
        /// The setter moves the Done subscription from the old action to the new one, so only the
        /// current action hides the bar. Setting null makes Hide switch Visible off at once.
        /// </summary>
        public AbstractAction HideAction
        {
            get
            {
                return _hideAction;
            }
            set
            {
                if (_hideAction != null)
                {
                    _hideAction.Done -= SetInvisible;
                }

                _hideAction = value;

                if (_hideAction != null)
                {
                    _hideAction.Done += SetInvisible;
                }
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // A bar with no bounds of its own takes its parent's whole rectangle.
            if (BoundingRect.IsEmpty)
            {
                BoundingRect = Parent.BoundingRect;
            }
            // Under DependsContent the bar starts hidden until UpdateSize finds content that
            // overflows.
            Visible = Style == ScrollBarStyle.AlwaysVisible;
        }

        public void Show()
        {
            if (Style == ScrollBarStyle.DependsContent)
            {
                if (HasScrollingContent())
                {
                    if (_activator.Action != null)
                    {
                        if (!_activator.Action.IsDone)
                        {
                            // Ending the fade early keeps its pending Done from hiding the bar
                            // right after it is shown.
                            _activator.End();
                            _activator.Action = null;
                        }
                    }

                    Visible = true;
                }
            }
        }

        public void Hide()
        {
            if (Style == ScrollBarStyle.DependsContent)
            {
                if (HideAction != null)
                {
                    _activator.Action = HideAction;
                    _activator.Start();
                }
                else
                {
                    Visible = false;
                }
            }
        }

        public void UpdateSize(Size viewPortSize, Size contentSize)
        {
            _viewPortSize = viewPortSize;
            _contentSize = contentSize;

            // The parent's size is passed as the slider area, so the slider is scaled to the whole
            // scroll node.
            UpdateScrollBarParams(Parent.BoundingRect.Size, contentSize, viewPortSize);

            if (Style == ScrollBarStyle.DependsContent)
            {
                Visible = HasScrollingContent();
            }
        }

        /// <summary>
        /// Recomputes the parameters from the stored sizes, for use when the parent's bounds change
        /// but content does not.
        /// </summary>
        protected void Update()
        {
            UpdateScrollBarParams(Parent.BoundingRect.Size, _contentSize, _viewPortSize);
        }

        public abstract void UpdatePosition(Vector2D contentPosition);

        /// <summary>
        /// Compares only the axis of this bar. For a vertical bar, content height 800 against
        /// viewport 600 gives true; equal sizes give false.
        /// </summary>
        protected bool HasScrollingContent()
        {
            bool horizontal = _direction == Direction.Horizontal;
            int viewPortSize = horizontal ? _viewPortSize.Width : _viewPortSize.Height;
            int contentSize = horizontal ? _contentSize.Width : _contentSize.Height;
            return contentSize > viewPortSize;
        }

        protected abstract void UpdateScrollBarParams(Size scrollSliderSize, Size contentSize, Size viewPortSize);

        /// <summary>
        /// Fades alpha from 255 to 0 while R, G and B stay white. The Done handler puts the color
        /// back to opaque white, so after SetInvisible the hidden bar is opaque again the next time
        /// it is shown.
        /// </summary>
        public static InterpolateIntervalAction<Color> CreateDefaultHideAnimation(Node node, int duration)
        {
            Color startAndEndColor = Color.White;
            var action = new InterpolateIntervalAction<Color>()
                    .WithParameters(duration, startAndEndColor,
                                    new Color(startAndEndColor.R, startAndEndColor.G, startAndEndColor.B, 0),
                                    Color.LinearInterpolation,
                                    (v) =>
                                    {
                                        node.TransformModel.Color = v;
                                    });

            action.Done += () => node.TransformModel.Color = startAndEndColor;
            return action;
        }
    }
}
