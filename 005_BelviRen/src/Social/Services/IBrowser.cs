/*
 * Opens a page given as a uri string.
 */
namespace BelviRen.Social.Services
{
    public interface IBrowser
    {
        void OpenPage(string uri);
    }
}
