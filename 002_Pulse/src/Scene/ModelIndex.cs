namespace Pulse.Scene
{
	/// <summary>
	/// Named slots of a ModelCollection.
	/// </summary>
	public static class ModelIndex
	{
		public const int ColorCorrection = ModelCollection.ColorCorrectionModel;
	}
}
