namespace Pulse.Scene.BinBuilders
{
	/// <summary>
	/// Value type codes of a binary scene, the same codes that index the value tables of
	/// ActionBuilder (0 bool, 1 int, 7 string).
	/// </summary>
	public enum ParametersTypes
	{
		Bool = 0,
		Int = 1,
		String = 7
	}
}
