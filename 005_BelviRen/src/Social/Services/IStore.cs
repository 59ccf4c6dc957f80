/*
 * OpenApp takes an app id, while OpenMe takes no argument.
 */
namespace BelviRen.Social.Services
{
    public interface IStore
    {
        void OpenApp(string appId);

        void OpenMe();
    }
}
