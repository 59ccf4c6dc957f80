/*
 * Two overlay contracts: a fogging layer that is shown and hidden, and a loading screen with a
 * settable flag for its message.
 */
namespace BelviRen
{
    public interface IFoggingScreen
    {
        void ShowFogging();
        void HideFogging();
    }

    public interface ILoadingScreen
    {
        void ShowLoadingScreen();
        void HideLoadingScreen();
        bool IsMessageEnabled { get; set; }
    }
}
