/*
 * The eight comparison tests, from Never to Always.
 */
namespace Pulse.Graphics
{
	public enum CompareFunction
	{
		Never,
		Less,
		LessOrEqual,
		Greater,
		GreaterOrEqual,
		Equal,
		NotEqual,
		Always
	}
}
