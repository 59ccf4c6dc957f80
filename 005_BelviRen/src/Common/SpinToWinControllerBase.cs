/*
 * Runs one session of a prize wheel, from opening the screen to paying for spins, picking a
 * weighted random sector, awarding the prize and closing. A subclass fills Wheel, PrizeOfSector
 * and PrizeTypeOfSector and calls InitializeProbabilities; Show then needs Create to have supplied
 * the screen showers and config. Each spin goes through the current payment delegate, the view's
 * spin and stop animation, CollectPrize and a refresh of the payment mode. Free and paid spins are
 * told apart through the user's FreeSpins count, which sets the analytics initiator, the event
 * types and the button mode. Show returns a task that completes with false only when the user
 * closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;
using BelviRen.Utils;
using static BelviRen.Common.Social.Analytics.Events.GenericEvent;

namespace BelviRen.Common
{
    public abstract class SpinToWinControllerBase
    {  
        /// <summary>
        /// Keyed by sector index; each action applies that sector's Value to the player's profile.
        /// </summary>
        protected Dictionary<int, Action<Profile, int>> PrizeOfSector;
        /// <summary>
        /// Keyed by sector index; gives the reward type used for analytics and the win popup.
        /// </summary>
        protected Dictionary<int, Func<RewardType>> PrizeTypeOfSector;

        private IScreenShower _panelShower;
        private IScreenShower _popupShower;
        private readonly IAnalyticsService _analyticsService;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IGenericEventsFactory _eventsFactory;
        private readonly Bootstrapper _bootstrapper;
        private readonly Menu.MenuNodesFactory _menuNodesFactory;
        private readonly TopPanel _topPanel;
        private readonly ToastsSystem _toastSystem;
        /// <summary>
        /// Completed only by OnCloseClicked, which makes the task returned by Show finish.
        /// </summary>
        private readonly TaskCompletionSource<bool> _taskSource;
        private readonly string _exchangeId;

        private Func<bool> _payForSpin;
        private SpinToWinViewBase _view;
        private bool _isFree;
        /// <summary>
        /// The open-time initiator (Auto when free spins were available, otherwise Manual), reused
        /// on all later spin, failure and close events.
        /// </summary>
        private GenericEvent.EventInitiator _jewel;

        protected SectorGenerator _generator;
        protected SpinToWinConfig _config;
        /// <summary>
        /// Sector i of this array is drawn on view sector i and selected by generator index i.
        /// </summary>
        protected SectorModel[] Wheel;

        internal SpinToWinControllerBase(Menu.MenuNodesFactory menuNodesFactory, TopPanel topPanel, ToastsSystem toastSystem, IAnalyticsService analyticsService, 
            IUserInfoHolder userInfoHolder, IGenericEventsFactory eventsFactory, Bootstrapper bootstrapper)
        {
            _menuNodesFactory = menuNodesFactory;
            _topPanel = topPanel;
            // The initiator is set for the whole lifetime of the screen and cleared again in
            // OnCloseClicked.
            _topPanel.SetInitiator(EventInitiator.SpinToWin);
            _toastSystem = toastSystem;
            _taskSource = new TaskCompletionSource<bool>();
            _analyticsService = analyticsService;
            _userInfoHolder = userInfoHolder;
            _eventsFactory = eventsFactory;
            _bootstrapper = bootstrapper;
            // One token per controller, so every bonus and conversion event from this wheel shares
            // the same exchange id.
            _exchangeId = EventTokenGenerator.GenerateEventToken();
        }

        /// <summary>
        /// Returns this so a call can be chained onto construction; it must run before Show because
        /// Show and spins use the showers and config.
        /// </summary>
        public virtual SpinToWinControllerBase Create(IScreenShower panelShower, IScreenShower popupShower, SpinToWinConfig config)
        {
            _panelShower = panelShower;
            _popupShower = popupShower;
            _config = config;
            return this;
        }

        /// <summary>
        /// Call after Wheel is filled: the generator gets a copy of the sector probabilities in
        /// wheel order.
        /// </summary>
        protected void InitializeProbabilities()
        {
            var probabilities = Wheel.Select(s => s.Probability).ToArray();
            _generator = new SectorGenerator(probabilities);
        }

        public Task<bool> Show()
        {
            _view = _bootstrapper.Resolve<SpinToWinViewBase>();
            _view.Create(_menuNodesFactory, _topPanel);
            _view.SpinBtnClicked += OnSpinClicked;
            _view.BackBtnClicked += OnCloseClicked;

            InitWheel();
            // Payment mode is set before the open event is tracked so _isFree already reflects the
            // current free-spin count.
            UpdatePaymentMode();

            _panelShower.Show(_view);

            SoundsCommon.PlayWheelShow();
            
            _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.SpinToWinAction)
                .AddEventInitiator(_isFree ? EventInitiator.Auto : EventInitiator.Manual)
                .AddEventValue(EventValue.Opened));
            _jewel = _isFree ? EventInitiator.Auto : EventInitiator.Manual;
            
            return _taskSource.Task;
        }

        private async void OnSpinClicked()
        {
            try
            {
				SoundsCommon.PlayButtonClick();
                // Payment comes first; if it reports failure the spin is abandoned before any
                // animation or analytics.
                if (!_payForSpin()) return;
                _view.DisableButtons();

                _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.SpinToWinAction)
                    .AddEventValue(EventValue.Spin).AddEventInitiator(_jewel)
                    .AddAdditionalParams(_isFree ? "Free" : "Converted"));

                SoundsCommon.PlayWheelStartRoll();

                // The result is fixed before the wheel turns, so the animation only has to land on
                // an already chosen sector.
                var sector = _generator.Next();
                _view.SpinWheel();
                // The wheel runs freely for the configured time before it is told where to stop.
                await Task.Delay(_config.SpinTimeMilliseconds);
                SoundsCommon.StopWheelStartRoll();
                SoundsCommon.PlayWheelEnd();
                await _view.StopWheel(sector);
                SoundsCommon.PlayWheelLightsTurnOff();
                _view.SectorsDefaultMode();
                _view.EnableButtons();

                // The prize is granted only after the stop animation finishes and the buttons are
                // enabled again.
                CollectPrize(sector);
                // Refreshing after the prize switches the button to gem mode once the last free
                // spin is used.
                UpdatePaymentMode();
            }
            catch (Exception e)
            {
                // The exception message is sent with the failure event, then the exception is
                // rethrown.
                _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.SpinToWinAction)
                    .AddEventValue(EventValue.Failed).AddEventInitiator(_jewel)
                    .AddAdditionalParams(e.Message));
                throw;
            }
        }

        private async void CollectPrize(int sector)
        {
            // Nothing is granted unless the sector has a prize action and lies inside Wheel.
            if (PrizeOfSector.TryGetValue(sector, out Action<Profile, int> action))
            {
                if (Wheel.Length > sector)
                {
                    PrizeTypeOfSector.TryGetValue(sector, out Func<RewardType> rewardType);

                    action(_userInfoHolder.Profile, Wheel[sector].Value);

                    if (_isFree)
                    {
                        // Free spins are tracked as bonus events.
                        _analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, 
                            _exchangeId,
                            BonusEvent.Category.SpinToWin, 
                            rewardType().ToString(),
                            Wheel[sector].Value, 0, null, null));
                    }
                    else
                    {
                        // Paid spins are tracked as conversions with gems as the currency.
                        _analyticsService.TrackEvent(new ConversionEvent(_userInfoHolder, 
                            _exchangeId,
                            ExchangeScreen.Source.SpinToWin,
                            rewardType().ToString(), 
                            Wheel[sector].Value,
                            BelviRen.Common.Lobby.Shop.Enums.Currency.Gems, 
                            3));
                    }

                    // The sector's Value fills {0} in its Description, e.g. "Won {0} coins" with
                    // Value 50 gives "Won 50 coins".
                    var description = string.Format(Wheel[sector].Description, Wheel[sector].Value);
                    _toastSystem.ShowSpin2WinReward(description);
                    // The profile is saved after the prize action has changed it and before the
                    // popup is shown.
                    _userInfoHolder.SaveProfile();

                    await ShowWinPopup(sector);
                }
            }
        }

        private Task ShowWinPopup(int sector)
        {
            if (PrizeTypeOfSector.TryGetValue(sector, out Func<RewardType> type) && Wheel.Length > sector)
            {
                return new WinPopup(_popupShower, _menuNodesFactory)
                    .Show(type(), Wheel[sector].Value);
            }

            // When the sector has no reward type or is outside Wheel, an already completed task is
            // returned, so the caller continues without a popup.
            return Task.FromResult(NullType.Value);
        }

        private void OnCloseClicked()
        {
            SoundsCommon.PlayButtonClick();
            Close();
            _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.SpinToWinAction)
                .AddEventInitiator(_jewel)
                .AddEventValue(EventValue.Closed));
            _topPanel.ClearInitiator();
            // TrySetResult means a second close leaves the already set result unchanged.
            _taskSource.TrySetResult(false);
        }

        private void InitWheel()
        {
            for (int i = 0; i < Wheel.Length; i++)
            {
                _view.SetSectorPrizeValue(i, Wheel[i].Value);
            }
        }

        /// <summary>
        /// Chooses free mode while FreeSpins is above zero, otherwise gem mode, and sets the
        /// payment delegate and button text to match.
        /// </summary>
        private void UpdatePaymentMode()
        {
            if (_userInfoHolder.Profile.FreeSpins > 0)
            {
                _view.ModeFree();
                _isFree = true;
                _view.SetFreeText(_userInfoHolder.Profile.FreeSpins.ToString());
                _payForSpin = PayFree;
            }
            else
            {
                _view.ModeGems();
                _isFree = false;
                _view.SetGemsText(_config.SpinCost.ToString());
                _payForSpin = PayGems;
            }
        }

        /// <summary>
        /// Takes one free spin and reports success if the count did not go below zero, e.g. 1
        /// becomes 0 and returns true.
        /// </summary>
        private bool PayFree()
        {
            _userInfoHolder.Profile.FreeSpins--;
            return _userInfoHolder.Profile.FreeSpins >= 0;
        }

        private bool PayGems()
        {
            // The check uses the balance before the charge, e.g. 10 gems at a cost of 10 gives
            // true.
            var result = _userInfoHolder.Profile.Gems - _config.SpinCost >= 0;
            _userInfoHolder.Profile.PayGems(_config.SpinCost);
            return result;
        }

        /// <summary>
        /// Unsubscribing stops the view's button events from reaching this controller after it
        /// closes.
        /// </summary>
        private void Close()
        {
            _panelShower.Hide();
            _view.SpinBtnClicked -= OnSpinClicked;
            _view.BackBtnClicked -= OnCloseClicked;
        }

        /// <summary>
        /// Draws a sector index with a chance in proportion to its probability, using the running
        /// totals of the normalized probabilities.
        /// </summary>
        protected class SectorGenerator
        {
            private readonly double[] _normalProbabilities;

            public SectorGenerator(double[] probabilities)
            {
                _normalProbabilities = NormilizeProbabilities(probabilities);
            }

            public int Next()
            {
                var rand = RandomGenerator.GetDouble();
                // BinarySearch returns the exact index on a match, or the complement of the first
                // larger entry; with totals [0.25, 0.75, 1.0], a draw of 0.5 gives ~1 and so
                // sector 1, and a draw of 0.25 gives sector 0.
                var sectorIndex = Array.BinarySearch(_normalProbabilities, rand);

                return sectorIndex < 0 ? ~sectorIndex : sectorIndex;
            }

            /// <summary>
            /// Turns weights into running totals divided by their sum, e.g. [1, 2, 1] becomes
            /// [0.25, 0.75, 1.0]; the input needs at least one element.
            /// </summary>
            private static double[] NormilizeProbabilities(double[] probabilities)
            {
                var normalProbabilities = new double[probabilities.Length];
                var sum = probabilities.Sum();
                normalProbabilities[0] = (probabilities[0]) / sum;
                for (int i = 1; i < probabilities.Length; i++)
                {
                    normalProbabilities[i] = (normalProbabilities[i - 1]) + (probabilities[i]) / sum;
                }
                return normalProbabilities;
            }
        }
    }
}
