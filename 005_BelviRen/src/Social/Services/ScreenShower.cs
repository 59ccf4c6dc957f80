/*
 * Forwards show and hide requests to the two delegates given at construction, so the caller
 * decides how screens actually appear. No state is kept between calls.
 */
using System;
using BelviRen.Menu;

namespace BelviRen.Social.Services
{
    public class ScreenShower : IScreenShower
    {
        private readonly Action<Screen> _showScreenAction;
        private readonly Action _hideScreenAction;

        public ScreenShower(Action<Screen> showScreenAction, Action hideScreenAction)
        {
            _showScreenAction = showScreenAction;
            _hideScreenAction = hideScreenAction;
        }

        public void Show(Screen screen)
        {
            _showScreenAction(screen);
        }

        public void Hide()
        {
            _hideScreenAction();
        }
    }
}
