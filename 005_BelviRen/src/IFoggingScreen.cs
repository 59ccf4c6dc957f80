/*
 * Shows and hides a fogging overlay.
 */
namespace BelviRen
{
    public interface IFoggingScreen {
        void ShowFogging();
        void HideFogging();
    }
}
