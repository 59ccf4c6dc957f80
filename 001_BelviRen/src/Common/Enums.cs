/*
 * Enumerations used across the game for config files, languages, reward kinds, shop categories and
 * currencies; the first three tie each value to a Description string from BelviRen.Utils.
 */
using BelviRen.Utils;

namespace BelviRen.Common
{
    /// <summary>
    /// Each member's Description is a JSON file name, so adding a config means adding a member
    /// together with its file name.
    /// </summary>
    public enum KnownConfigs
    {
        [Description("boosters.json")]
        Boosters,
        [Description("config.json")]
        Config,
        [Description("currencies.json")]
        Currencies,
        [Description("debug.json")]
        Debug,
        [Description("enemies.json")]
        Enemies,
        [Description("player.json")]
        Player,
        [Description("profile.json")]
        Profile,
        [Description("message.json")]
        Message,
        [Description("shop.json")]
        Shop,
        [Description("spawn.json")]
        Spawn,
        [Description("levels.json")]
        Levels,
        [Description("spin2win.json")]
        Spin2Win,
        [Description("challenges.json")]
        Challenges,
        [Description("missions.json")]
        Missions,
        [Description("daily.json")]
        DailyPrize
    }

    public enum Language
    {
        [Description("en")]
        English,
        [Description("ru")]
        Russian,
    }

    /// <summary>
    /// Several Description strings differ from member names, for example Lifes is "helmet" and
    /// DoubleScore is "dobleScore". The Description text, spelled exactly as it stands, is the
    /// string each value is tied to, so renaming a member leaves that string unchanged.
    /// </summary>
    enum RewardType
    {
        [Description("gems")]
        Gems,
        [Description("coins")]
        Coins,
        [Description("helmet")]
        Lifes,
        [Description("boosterTime")]
        BoosterTime,
        [Description("dobleScore")]
        DoubleScore,
        [Description("quickStart")]
        QuickStart,
        [Description("continue")]
        Continue
    }
}

namespace BelviRen.Lobby.Shop
{
    public enum ShopCategory
    {
        /// <summary>
        /// None is the zero value, so a default-initialised ShopCategory reads as None.
        /// </summary>
        None,
        Booster,
        Car,
        SkipChallenge,
        Race
    }

    public enum Currency
    {
        /// <summary>
        /// None is also the zero value here, so an unset Currency reads as None.
        /// </summary>
        None,
        Coins,
        Gems,
        Lives
    }
}
