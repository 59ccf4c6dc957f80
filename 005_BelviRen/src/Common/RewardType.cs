/*
 * Reward kinds whose Description strings don't always match the member names. For example, Lifes
 * maps to "helmet", DoubleScore to "dobleScore" and ExtraKillScore to "supKillScore".
 */
using BelviRen.Network.Utils;

namespace BelviRen.Common {

	public enum RewardType {
		[Description ("gems")]
		Gems,

		[Description ("coins")]
		Coins,

		[Description ("helmet")]
		Lifes,

		[Description ("boosterTime")]
		BoosterTime,

		[Description ("dobleScore")]
		DoubleScore,

		[Description ("quickStart")]
		QuickStart,

		[Description ("continue")]
		Continue,

		[Description ("supKillScore")]
		ExtraKillScore,

		[Description ("supMagnet")]
		MegaMagnet,

		[Description ("supPower")]
		FirePower,

		[Description ("supNitro")]
		SuperNitro
	}
}
