/*
 * Forwards Show and Hilde to the show and hide delegates given to the constructor, so the caller
 * decides how screens appear. If a delegate is null, the matching call throws.
 */
namespace BelviRen.Social.Services
{
    using System;

    using Menu;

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

        public void Hilde()
        {
            _hideScreenAction();
        }
    }
}
