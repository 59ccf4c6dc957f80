/*
 * Stage actions: restart, quit, profile update, and opening settings or the shop; Quit and
 * UpdateProfile take an int onboarding value.
 */
namespace BelviRen
{
    internal interface IStageController
    {
        void Restart();
        void Quit(int onboarding);
        void UpdateProfile(int onboarding);
        void OpenSettings();
        void OpenShop();
    }
}
