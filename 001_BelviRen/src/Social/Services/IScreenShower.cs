/*
 * Shows a given menu Screen; Hilde takes no argument at all.
 */
using BelviRen.Menu;

namespace BelviRen.Social.Services
{
    public interface IScreenShower
    {
        void Show(Screen screen);

        void Hilde();
    }
}
