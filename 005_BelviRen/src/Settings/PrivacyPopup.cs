/*
 * Shows a privacy text that scrolls upward by itself and can be dragged vertically.
 * InitializeControls must run first: it finds the scrolling node and sets the scroll limit from
 * the height of the "size" node. Update auto-scrolls while no finger is down and then clamps the
 * position between -Size and 0. SendEvent turns touch events that the base screen leaves
 * unaccepted into drag state.
 */
#region Using Directives

using Pulse;
using Pulse.Events;
using Pulse.Scene;

#endregion
using BelviRen.Menu;

namespace BelviRen.Settings
{
    internal class PrivacyPopup : Screen
    {
        private Node _privacy;

        /// <summary>
        /// Lower scroll limit, used until InitializeControls replaces it with the measured height.
        /// </summary>
        private float Size = 5500;

        private bool _touch;

        private Point _touchPosition;

        #region Properties

        protected override string CloseButtonName { get { return "btnBack"; } }

        #endregion

        #region Public Methods

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreatePrivacyNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            node.Dispose();
        }

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);

            var size = node.FindById<Node>("size");
            _privacy = node.FindById("privasy");

            Size = size.BoundingRect.Height;
        }

        public override void Update(GameTime time)
        {
            if (!_touch)
            {
                // The text scrolls 100 units per second, so a 16 ms frame moves it 1.6 units up.
                var offset = (float)time.ElapsedTime.TotalSeconds*100f;
                _privacy.TransformModel.Position -= new Vector2D(0, offset);
            }

            // Clamping runs after both auto-scroll and dragging, so neither can push the text past
            // its ends.
            if (_privacy.TransformModel.Position.Y < -Size)
            {
                _privacy.TransformModel.Position = new Vector2D(0, -Size);
            }

            if (_privacy.TransformModel.Position.Y > 0)
            {
                _privacy.TransformModel.Position = new Vector2D(0, 0);
            }

            base.Update(time);
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);
            // Only events the base screen left unaccepted, such as ones not consumed by the back
            // button, drive scrolling.
            if (!e.IsAccepted)
            {
                if (e is TouchEvent)
                {
                    _touch = true;
                    _touchPosition = e.Touch.Location;
                }
                else if (e is MoveEvent)
                {
                    var ev = (MoveEvent) e;
                    // This is the change in Y since the last touch sample. A move from 300 to 280
                    // gives -20, and the text follows the finger up by 20.
                    int offset = ev.MoveTouch.Location.Y - _touchPosition.Y;

                    _privacy.TransformModel.Position += new Vector2D(0, offset);
                    _touchPosition = ev.MoveTouch.Location;
                }
                else
                {
                    // Any other unaccepted event ends the drag, and auto-scroll resumes on the
                    // next Update.
                    _touch = false;
                }
            }
        }

        #endregion
    }
}
