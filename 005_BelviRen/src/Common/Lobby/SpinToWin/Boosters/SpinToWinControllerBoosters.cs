/*
 * Sets up the boosters variant of the spin-to-win wheel. It calls base Create first, which
 * supplies _config, then takes the boosters wheel from that config and initializes the
 * probabilities once the wheel is set. Two dictionaries keyed by sector index 0 to 11 define each
 * sector. One applies the prize to a Profile for a given amount, and the other reports its
 * RewardType. The two maps must share keys and agree per index. Their indices also match the
 * sector nodes bound in SpinToWinViewBoosters.
 */
using System.Collections.Generic;
using BelviRen.Common.Social.Analytics;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Social.Analytics;
using BelviRen.Social.Services;

namespace BelviRen.Common.Lobby.SpinToWin.Boosters
{
    public class SpinToWinControllerBoosters : SpinToWinControllerBase
    {
        public SpinToWinControllerBoosters(MenuNodesFactory menuNodesFactory, TopPanel topPanel, ToastsSystem toastSystem, IAnalyticsService analyticsService, IUserInfoHolder userInfoHolder, IGenericEventsFactory eventsFactory, Bootstrapper bootstrapper)
            : base(menuNodesFactory, topPanel, toastSystem, analyticsService, userInfoHolder, eventsFactory, bootstrapper)
        {
        }

        public override SpinToWinControllerBase Create(IScreenShower panelShower, IScreenShower popupShower, SpinToWinConfig config)
        {
            base.Create(panelShower, popupShower, config);
            Wheel = _config.BoostersWheel;

            InitializeProbabilities();

            // Each action receives the profile and the prize amount v. Coins appear at sectors 2
            // and 10 and gems at sectors 4 and 9, so these types repeat on the wheel. Gem grants
            // pass true as the second argument.
            PrizeOfSector = new Dictionary<int, System.Action<Profile, int>>()
            {
                { 0, (p, v) => p.BoosterTime += v }, // BoosterTime 
                { 1, (p, v) => p.FreeExtraKillScore += v }, // ExtraKillScore
                { 2, (p, v) => p.AddCoins(v) },// Coins
                { 3, (p, v) => p.FreeMegaMagnet += v }, // MegaMagnet
                { 4, (p,v) => p.AddGems(v, true)},// Gems
                { 5, (p, v) => p.GetAhead += v }, // QuickStart
                { 6, (p, v) => p.DoubleScore += v }, // DoubleScore
                { 7, (p, v) => p.FreeFirePower += v }, // FirePower
                { 8, (p, v) => p.FreeContinue += v }, // Continue
                { 9, (p, v) => p.AddGems(v, true) }, // Gems
                { 10, (p,v) => p.AddCoins(v)}, // Coins
                { 11, (p, v) => p.FreeSuperNitro += v }, // SuperNitro
            };

            // The reward type is a Func rather than a stored value, and each index must return the
            // type that matches its grant above. For example, sector 5 adds to GetAhead and
            // reports QuickStart.
            PrizeTypeOfSector = new Dictionary<int, System.Func<RewardType>>()
            {
                {0, () =>  RewardType.BoosterTime},// BoosterTime 
                {1, () =>  RewardType.ExtraKillScore},// ExtraKillScore
                {2, () =>  RewardType.Coins},// Coins
                {3, () =>  RewardType.MegaMagnet},// MegaMagnet
                {4, () =>  RewardType.Gems},// Gems
                {5, () =>  RewardType.QuickStart},// QuickStart
                {6, () =>  RewardType.DoubleScore},// DoubleScore
                {7, () =>  RewardType.FirePower},// FirePower
                {8, () =>  RewardType.Continue},// Continue
                {9, () =>  RewardType.Gems},// Gems
                {10, () =>  RewardType.Coins},// Coins
                {11, () =>  RewardType.SuperNitro}// SuperNitro
            };

            // Returns this so the caller can keep the configured controller through the base type.
            return this;
        }
    }
}
