/*
 * Turns touches on a progress bar node into a value from 0 to 1. The constructor makes the node
 * touchable over the given rectangle, records the node's width and subscribes to its touch events.
 * Each cancel, up, move or plain touch event sets the bar's value from the touch's X offset
 * against the node's world position. A release also raises ProgressEnd with the final value, and
 * Dispose unsubscribes.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Scene;

namespace BelviRen.Settings
{
    // Progress UI listener.
    internal class ProgressListener : IDisposable
    {
        private readonly int _width;

        internal ProgressListener(ProgressBarNode progress, Pulse.Rectangle boundingRect)
        {
            ProgressNode = progress;
            ProgressNode.IsTouchable = true;
            ProgressNode.TouchableArea = boundingRect;
            // The width is read once here from the node's own bounds, not from the touch
            // rectangle, so later resizing is not reflected.
            _width = ProgressNode.BoundingRect.Width;

            ProgressNode.TouchEvent += OnTouchEvent;
            ProgressNode.AddOwnerhip(this);
        }

        public ProgressBarNode ProgressNode { get; private set; }

        /// <summary>
        /// Both events start with empty handlers, so raising them with no subscribers does not
        /// throw.
        /// </summary>
        public event Action<float> ProgressEnd = a => { };

        public event Action<string> ProgressError = a => { };

        private void OnTouchEvent(Node node, AbstractTouchEvent touch)
        {
            if (touch is CancelTouchEvent || touch is UpEvent || touch is MoveEvent || touch is TouchEvent)
            {
                try
                {
                    float left = GetTouchPosition(touch) - node.TransformModel.WorldPosition.X;
                    // With world X 100 and width 200, a touch at X 150 gives 50/200 = 0.25, and a
                    // touch at X 400 gives 1.5, clamped to 1.
                    ProgressNode.Numeric.Value = MathHelper.Clamp(left / _width, 0f, 1f);

                    if (touch is UpEvent)
                    {
                        ProgressEnd(ProgressNode.Numeric.Value);
                    }
                }
                catch (Exception exception)
                {
                    ProgressError(exception.Message);
                    // Subscribers are told the message first, then the exception still propagates
                    // to the caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// Move and up events carry their own touch, so X is taken from that; other events fall
        /// back to the base Touch.
        /// </summary>
        private static int GetTouchPosition(AbstractTouchEvent touchEvent)
        {
            if (touchEvent is MoveEvent)
            {
                return ((MoveEvent) touchEvent).MoveTouch.Location.X;
            }

            if (touchEvent is UpEvent)
            {
                return ((UpEvent) touchEvent).UpTouch.Location.X;
            }

            return touchEvent.Touch.Location.X;
        }

        public void Dispose()
        {
            ProgressNode.TouchEvent -= OnTouchEvent;
        }
    }
}
