/*
 * Levels with aliases: NoCompression equals Level0, Default equals Level5 and BestCopmpression
 * equals Level9, because Level1 onward counts up from 0.
 */
namespace Pulse.Zlib
{
	public enum CompressionLevel
	{
		NoCompression = 0,
		BestSpeed = 1,
		BestCopmpression = 9,
		Default = 5,

		Level0 = 0,
		Level1, Level2, Level3, Level4, Level5, Level6, Level7, Level8, Level9
	}
}
