/*
 * Sets up the classic spin-to-win wheel. It calls base Create first, which supplies _config, then
 * uses the config's standard Wheel and initializes probabilities after the wheel is set. This
 * variant has ten sectors, 0 to 9. Each sector index maps to an action that grants the prize
 * amount to a Profile and to the RewardType it reports. The two dictionaries must keep the same
 * keys and matching types per index.
 */
using System.Collections.Generic;
using BelviRen.Common.Social.Analytics;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Social.Analytics;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Common.Lobby.SpinToWin.Classic
{
    public class SpinToWinControllerClassic : SpinToWinControllerBase
    {
        public SpinToWinControllerClassic(MenuNodesFactory menuNodesFactory, TopPanel topPanel, ToastsSystem toastSystem, IAnalyticsService analyticsService, IUserInfoHolder userInfoHolder, IGenericEventsFactory eventsFactory, Bootstrapper bootstrapper)
            :base(menuNodesFactory, topPanel, toastSystem, analyticsService, userInfoHolder, eventsFactory, bootstrapper)
        {
        }

        public override SpinToWinControllerBase Create(IScreenShower panelShower, IScreenShower popupShower, SpinToWinConfig config)
        {
            base.Create(panelShower, popupShower, config);
            Wheel = _config.Wheel;

            InitializeProbabilities();

            // Lives, coins and gems each occupy two sectors: 2 and 7, 3 and 8, 4 and 9. Lives and
            // gems are added with true as the second argument.
            PrizeOfSector = new Dictionary<int, System.Action<Profile, int>>()
            {
                {0, (p, v) => p.BoosterTime += v},// BoosterTime
                {1, (p, v) => p.FreeContinue += v},// Continue
                {2, (p, v) => p.AddLives(v, true) },// Lives
                {3, (p, v) => p.AddCoins(v) }, // Coins
                {4, (p,v) => p.AddGems(v,true) },// Gems
                {5, (p, v) => p.DoubleScore += v },// DoubleScore
                {6, (p, v) => p.GetAhead += v },// QuickStart
                {7, (p, v) => p.AddLives(v, true)},// Lives
                {8, (p, v) => p.AddCoins(v) },// Coins
                {9, (p, v) => p.AddGems(v, true) },// Gems
            };

            // Sector 1 grants FreeContinue and reports Continue, and sector 6 grants GetAhead and
            // reports QuickStart. Lives are reported as RewardType.Lifes.
            PrizeTypeOfSector = new Dictionary<int, System.Func<RewardType>>()
            {
                {0, () =>  RewardType.BoosterTime},// BoosterTime
                {1, () =>  RewardType.Continue},// Continue
                {2, () =>  RewardType.Lifes}, // Lifes
                {3, () =>  RewardType.Coins},// Coins
                {4, () =>  RewardType.Gems},// Gems
                {5, () =>  RewardType.DoubleScore},// DoubleScore
                {6, () =>  RewardType.QuickStart}, // QuickStart
                {7, () =>  RewardType.Lifes},// Lifes
                {8, () =>  RewardType.Coins}, // Coins
                {9, () =>  RewardType.Gems}// Gems
            };
            
            // Returns this so the caller holds the configured controller through the base type.
            return this;
        }

    }
}
