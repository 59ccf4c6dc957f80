/*
 * Takes a popup resource url string and returns a substituted url string.
 */
namespace BelviRen.Downloading.Icons
{
    public interface IUrlProvider
    {
        string SubstituteUrlTemplateForPopupResource(string url);
    }
}
