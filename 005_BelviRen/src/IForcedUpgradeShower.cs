/*
 * Shows an upgrade prompt on a given Screen and hides it.
 */
using BelviRen.Menu;

namespace BelviRen
{
    public interface IForcedUpgradeShower
    {
        void ShowUpgrade(Screen screen);
        void HideUpgrade();
    }
}
