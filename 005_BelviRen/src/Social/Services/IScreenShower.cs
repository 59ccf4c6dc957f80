/*
 * Shows a given Screen. Hide takes no argument.
 */
using BelviRen.Menu;

namespace BelviRen.Social.Services
{
    public interface IScreenShower
    {
        void Show(Screen screen);

        void Hide();
    }
}
