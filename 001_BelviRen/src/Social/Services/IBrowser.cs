/*
 * Opens the page at the given URI string.
 */
namespace BelviRen.Social.Services
{
	public interface IBrowser
	{
		void OpenPage(string uri);
	}
}
