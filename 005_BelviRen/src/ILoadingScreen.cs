/*
 * Shows or hides the loading screen and toggles its message.
 */
namespace BelviRen
{
    public interface ILoadingScreen
    {
        void ShowLoadingScreen();
        void HideLoadingScreen();
        
        bool IsMessageEnabled { get; set; }
    }
}
