/*
 * Converts touches from screen pixels into a logical coordinate system and passes them on. It
 * subscribes to a TouchPanel's down, move, up, cancel and wheel events. Each handler maps every
 * point through TranslateScreenCoord, raises Translated with a matching event object, and then
 * passes the mapped touches to the child listeners. Wheel input reaches only Translated
 * subscribers.
 */
using Pulse.Events;
using Pulse.Graphics;

namespace Pulse.Input
{
    public class TouchTranslator : AbstractTouchListenerGroup
    {
        public event System.Action<AbstractTouchEvent> Translated;

        private TouchPanel _panel;

        public TouchPanel TouchPanel
        {
            get { return _panel; }
            set
            {
                // Unsubscribing from the old panel first means a replaced panel stops delivering
                // input, and assigning the same panel again does not deliver each event twice.
                if (_panel != null)
                {
                    _panel.Down -= Begin;
                    _panel.Move -= Move;
                    _panel.Up -= End;
                    _panel.Cancel -= Cancel;
                    _panel.WheelChanged -= WheelChanged;
                }

                _panel = value;

                if (_panel != null)
                {
                    _panel.Down += Begin;
                    _panel.Move += Move;
                    _panel.Up += End;
                    _panel.Cancel += Cancel;
                    _panel.WheelChanged += WheelChanged;
                }
            }
        }

        public TouchTranslator(TouchPanel touchPanel)
        {
            TouchPanel = touchPanel;
        }

        /// <summary>
        /// Both must be set before touches arrive, because ViewPort Width and Height are used as
        /// divisors.
        /// </summary>
        public RectangleF CoordinateSystem;
        public ViewPort ViewPort;

        private Point _lastLocation;

        public Point TranslateScreenCoord(Point point)
        {
            point.X -= ViewPort.Left;
            point.Y -= ViewPort.Top;

            // For example, with a viewport at (100,50) sized 800x600 and a 1600x1200 system at the
            // origin, (500,350) becomes (400,300) relative to the viewport and then (800,600). The
            // result is truncated to int.
            point.X = (int)(((point.X*CoordinateSystem.Width)/ViewPort.Width) + CoordinateSystem.X);
            point.Y = (int)(((point.Y*CoordinateSystem.Height)/ViewPort.Height) + CoordinateSystem.Y);

            return point;
        }

        public void DoTranslate(AbstractTouchEvent ev)
        {
            if (Translated != null) Translated(ev);
        }

        public override void Cancel(Touch cancelTouch)
        {
            var ct = new Touch(TranslateScreenCoord(cancelTouch.Location), cancelTouch.Time);
            DoTranslate(new CancelTouchEvent(ct));
            base.Cancel(ct);
        }

        public override void End(Touch beginTouch, Touch upTouch)
        {
            var bt = new Touch(TranslateScreenCoord(beginTouch.Location), beginTouch.Time);
            var ut = new Touch(TranslateScreenCoord(upTouch.Location), upTouch.Time);
            DoTranslate(new UpEvent(bt, ut));
            base.End(bt, ut);
        }

        public override void Move(Touch beginTouch, Touch moveTouch)
        {
            var bt = new Touch(TranslateScreenCoord(beginTouch.Location), beginTouch.Time);
            var mt = new Touch(TranslateScreenCoord(moveTouch.Location), moveTouch.Time);
            DoTranslate(new MoveEvent(bt, mt));
            base.Move(bt, mt);
        }

        public override void Begin(Touch touch)
        {
            var t = new Touch(TranslateScreenCoord(touch.Location), touch.Time);
            // Translated subscribers see the event before child gestures receive the mapped touch.
            DoTranslate(new TouchEvent(t));
            base.Begin(t);
        }

        public virtual void WheelChanged(Touch touch, Direction direction, float wheelDelta)
        {
            var t = new Touch(TranslateScreenCoord(touch.Location), touch.Time);
            DoTranslate(new WheelEvent(t, direction, wheelDelta));
        }
    }
}
