namespace Pulse.Scene.BinBuilders
{
	/// <summary>
	/// Parameter type codes of a signal, the value type codes of ParametersTypes; Count spans all
	/// thirteen value codes.
	/// </summary>
	public static class SignalTypeNumber
	{
		public const int Bool = (int) ParametersTypes.Bool;
		public const int Int32 = (int) ParametersTypes.Int;
		public const int String = (int) ParametersTypes.String;

		public const int Count = 13;
	}
}
