/*
 * Folders accepted by GetFolderPath: Asset is 0 and Fonts is 1.
 */
namespace Pulse.Storage
{
	public enum SpecialFolder
	{
		Asset,
		Fonts
	}
}
