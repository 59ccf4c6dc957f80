/*
 * Names the server config files. Each member carries its JSON file name in a DescriptionAttribute.
 * All names are lowercase except "CarPowers.json", which matters wherever file names are
 * case-sensitive.
 */
using BelviRen.Network.Utils;

namespace BelviRen.Common {

	public enum KnownConfigs {
		[DescriptionAttribute ("boosters.json")]
		Boosters,

		[DescriptionAttribute ("config.json")]
		Config,

		[DescriptionAttribute ("contests.json")]
		Contests,

		[DescriptionAttribute ("currencies.json")]
		Currencies,

		[DescriptionAttribute ("debug.json")]
		Debug,

		[DescriptionAttribute ("enemies.json")]
		Enemies,

		[DescriptionAttribute ("player.json")]
		Player,

		[DescriptionAttribute ("message.json")]
		Message,

		[DescriptionAttribute ("shop.json")]
		Shop,

		[DescriptionAttribute ("spawn.json")]
		Spawn,

		[DescriptionAttribute ("levels.json")]
		Levels,

		[DescriptionAttribute ("CarPowers.json")]
		CarPowers,

		[DescriptionAttribute ("spin2win.json")]
		Spin2Win,

		[DescriptionAttribute ("challenges.json")]
		Challenges,

		[DescriptionAttribute ("missions.json")]
		Missions,

		[DescriptionAttribute ("daily.json")]
		DailyPrize
	}
}
