/*
 * Connects a listener group to a touch panel by routing the panel's Down, Move, Up and Cancel
 * events to the group's Begin, Move, End and Cancel handlers.
 */
namespace Pulse.Input
{
    public class TouchListenerGroup : AbstractTouchListenerGroup
    {
        private TouchPanel _panel;

        public TouchListenerGroup(TouchPanel panel)
        {
            TouchPanel = panel;
        }

        public TouchPanel TouchPanel
        {
            get { return _panel; }
            // Detaching from the old panel before attaching to the new one stops the group from
            // receiving events from both. Assigning null only detaches.
            set
            {
                if (_panel != null)
                {
                    _panel.Down -= Begin;
                    _panel.Move -= Move;
                    _panel.Up -= End;
                    _panel.Cancel -= Cancel;
                }

                _panel = value;

                if (_panel != null)
                {
                    _panel.Down += Begin;
                    _panel.Move += Move;
                    _panel.Up += End;
                    _panel.Cancel += Cancel;
                }
            }
        }
    }
}
