/*
 * Three sizing options, Keep, Fit and Static, for the cached table namespace.
 */
namespace BelviRen.Common.CachedTable
{
	public enum SizeMode
	{
		Keep,
		Fit,
		Static
	}
}
