/*
 * Holds spin-to-win settings with built-in defaults: a spin time, a spin cost, and two sector
 * arrays. Each sector pairs a Probability weight with a reward Value and a Description, which is
 * sometimes a format string for that value.
 */
namespace BelviRen.Common
{
	public class SpinToWinConfig
	{
		public int SpinTimeMilliseconds = 700;
		public int SpinCost = 3;
		/// <summary>
		/// Ten sectors in array order. Their Probability values sum to 1.8061, not 1.
		/// </summary>
		public SectorModel[] Wheel = new[] {
				new SectorModel{ Probability = 0.1, Value = 1, Description = "Booster time" },
				new SectorModel{ Probability = 0.1, Value = 1, Description = "Continue" },
				new SectorModel{ Probability = 0.002, Value = 50, Description = "{0} lives" },
				new SectorModel{ Probability = 0.002, Value = 1000, Description = "{0} coins" },
				new SectorModel{ Probability = 0.002, Value = 25, Description = "{0} gems" },
				new SectorModel{ Probability = 0.1, Value = 1, Description = "Double score" },
				new SectorModel{ Probability = 0.5, Value = 1, Description = "Quick start" },
				new SectorModel{ Probability = 0.5, Value = 5, Description = "{0} lives" },
				new SectorModel{ Probability = 0.5, Value = 250, Description = "{0} coins" },
				new SectorModel{ Probability = 0.0001, Value = 5000, Description = "{0} gems" }
			};

		/// <summary>
		/// Twelve sectors. Their Probability values sum to 1.7041.
		/// </summary>
		public SectorModel[] BoostersWheel = new[]{
				new SectorModel{ Probability = 0.1, Value = 1, Description = "Booster time" },
				new SectorModel{ Probability = 0.1, Value = 1, Description = "Extra kill score" },
				new SectorModel{ Probability = 0.002, Value = 1000, Description = "{0} coins" },
				new SectorModel{ Probability = 0.1, Value = 1, Description = "Mega magnet" },
				new SectorModel{ Probability = 0.002, Value = 25, Description = "{0} gems" },
				new SectorModel{ Probability = 0.5, Value = 1, Description = "Quick start" },
				new SectorModel{ Probability = 0.1, Value = 1, Description = "Double score" },
				new SectorModel{ Probability = 0.1, Value = 1, Description = "Fire power" },
				new SectorModel{ Probability = 0.1, Value = 1, Description = "Continue" },
				new SectorModel{ Probability = 0.0001, Value = 5000, Description = "{0} gems" },
				new SectorModel{ Probability = 0.5, Value = 200, Description = "{0} coins" },
				new SectorModel{ Probability = 0.1, Value = 1, Description = "Super nitro" }
			};
	}

	public class SectorModel
	{
		public double Probability;
		public int Value;
		/// <summary>
		/// Some descriptions hold a {0} format placeholder next to a numeric Value, e.g. "{0}
		/// coins" with Value 250; others such as "Continue" have none.
		/// </summary>
		public string Description;
	}
}
