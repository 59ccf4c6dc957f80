/*
 * Opens a store entry by app id; OpenMe takes no id.
 */
namespace BelviRen.Social.Services
{
    public interface IStore
    {
        void OpenApp(string appId);

        void OpenMe();
    }
}
