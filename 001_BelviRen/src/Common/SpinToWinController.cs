/*
 * Runs one session of the prize wheel: it builds the wheel screen, charges each spin against free
 * spins or gems, and picks a weighted random sector before the animation starts. The animation is
 * then stopped on that sector, the matching prize is added to the profile, and the profile is
 * saved. The award is reported to analytics and a win popup is shown. The view's spin and back
 * events drive everything, and the payment method and free/paid flag are shared between spins. The
 * task returned by Show finishes only when the player closes the screen.
 */
namespace BelviRen.Common
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Lobby;
    using Lobby.Exchange;
    using Lobby.Shop;
    using Menu;
    using Social.Analytics;
    using Social.Analytics.Events;
    using Social.Services;
    using Utils;

    internal class SpinToWinController
    {
        /// <summary>
        /// Maps a sector index to the profile change that pays its prize. The value argument is the
        /// config entry at the same index. Sectors 2 and 7, 3 and 8, and 4 and 9 pay in the same
        /// way. Its ten keys line up with the ten sector nodes the view looks up.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, Action<Profile, int>> _prizeOfSector = new System.Collections.Generic.Dictionary<int, Action<Profile, int>>()
        {
            {
                0,
                (p, v) => p.BoosterTime += v
            },
            {
                1,
                (p, v) => p.FreeContinue += v
            },
            {
                2,
                (p, v) => p.AddLives(v)
            },
            {
                3,
                (p, v) => p.AddCoins(v)
            },
            {
                4,
                (p, v) => p.AddGems(v, true)
            },
            {
                5,
                (p, v) => p.DoubleScore += v
            },
            {
                6,
                (p, v) => p.GetAhead += v
            },
            {
                7,
                (p, v) => p.AddLives(v)
            },
            {
                8,
                (p, v) => p.AddCoins(v)
            },
            {
                9,
                (p, v) => p.AddGems(v, true)
            }
        };

        /// <summary>
        /// Gives the reward type for each sector, used in analytics and in the win popup. Its keys
        /// must stay aligned with _prizeOfSector, because CollectPrize reads both for the same
        /// index.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, Func<RewardType>> _prizeTypeOfSector = new System.Collections.Generic.Dictionary<int, Func<RewardType>>()
        {
            {
                0,
                () => RewardType.BoosterTime
            },
            {
                1,
                () => RewardType.Continue
            },
            {
                2,
                () => RewardType.Lifes
            },
            {
                3,
                () => RewardType.Coins
            },
            {
                4,
                () => RewardType.Gems
            },
            {
                5,
                () => RewardType.DoubleScore
            },
            {
                6,
                () => RewardType.QuickStart
            },
            {
                7,
                () => RewardType.Lifes
            },
            {
                8,
                () => RewardType.Coins
            },
            {
                9,
                () => RewardType.Gems
            }
        };

        private readonly IScreenShower _screenShower;
        private readonly IAnalyticsService _analyticsService;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IUserInfoHolder _userInfo;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TopPanel _topPanel;
        private readonly SpinToWinConfig _config;
        private readonly ToastsSystem _toastSystem;
        /// <summary>
        /// The shown code completes this only from OnCloseClicked, with false. Show returns its
        /// Task to the caller.
        /// </summary>
        private readonly TaskCompletionSource<bool> _taskSource;
        private readonly SectorGenerator _generator;
        private readonly string _exchangeId;

        /// <summary>
        /// Rebound by UpdatePaymentMode to PayFree or PayGems. It is called once per spin attempt.
        /// </summary>
        private Func<bool> _payForSpin;
        private SpinToWinView _view;
        /// <summary>
        /// Set by whichever payment method ran last. CollectPrize reads it to choose between a
        /// bonus event and an exchange event.
        /// </summary>
        private bool _isFree;


        internal SpinToWinController(
            IScreenShower screenShower,
            MenuNodesFactory menuNodesFactory,
            TopPanel topPanel,
            IUserInfoHolder userInfo,
            SpinToWinConfig config,
            ToastsSystem toastSystem,
            IAnalyticsService analyticsService,
            IUserInfoHolder userInfoHolder)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _topPanel = topPanel;
            _userInfo = userInfo;
            _toastSystem = toastSystem;
            _taskSource = new TaskCompletionSource<bool>();
            _config = config;
            _analyticsService = analyticsService;
            _userInfoHolder = userInfoHolder;
            // One token is made per controller, so every spin in this session reports the same
            // exchange id.
            _exchangeId = ClientEventsSender.GenerateEventToken();

            // Probabilities are taken in config order, so an index produced by the generator
            // addresses the same config entry and the same sector.
            var probabilities = _config.Wheel.Select(s => s.Probability).ToArray();
            _generator = new SectorGenerator(probabilities);
        }


        /// <summary>
        /// The view is created and its events wired before InitWheel and UpdatePaymentMode run,
        /// since both write into view nodes.
        /// </summary>
        public Task<bool> Show()
        {
            _view = new SpinToWinView();
            _view.Create(_menuNodesFactory, _topPanel);
            _view.SpinBtnClicked += OnSpinClicked;
            _view.BackBtnClicked += OnCloseClicked;
            InitWheel();
            UpdatePaymentMode();

            _screenShower.Show(_view);
            SoundsCommon.PlayWheelShow();

            return _taskSource.Task;
        }

        private async void OnSpinClicked()
        {
            SoundsCommon.PlayButtonClick();
            // The bound payment method charges and reports success. If it reports false, no spin,
            // prize or UI change follows.
            if (_payForSpin())
            {
                // Disabling both buttons keeps a second spin or a close from starting while the
                // animation and the prize award are still in progress.
                _view.DisableButtons();

                SoundsCommon.PlayWheelStartRoll();
                // The winning sector is decided here, before the wheel moves. The animation only
                // lands on it.
                var sector = _generator.Next();
                _view.SpinWheel();

                // The wheel runs at speed for the configured time before StopWheel begins slowing
                // it onto the chosen sector.
                await Task.Delay(_config.SpinTimeMilliseconds);

                SoundsCommon.StopWheelStartRoll();
                SoundsCommon.PlayWheelEnd();
                await _view.StopWheel(sector);

                SoundsCommon.PlayWheelLightsTurnOff();

                _view.SectorsDefaultMode();
                _view.EnableButtons();
                CollectPrize(sector);
                // Rebinding is needed because this spin may have used the last free spin. For
                // example, FreeSpins going from 1 to 0 switches the button to gems mode.
                UpdatePaymentMode();
            }
        }

        /// <summary>
        /// Applies the prize for a sector only when both a prize action and a config entry exist
        /// for it. Otherwise it does nothing. The popup is awaited inside this async void method,
        /// so OnSpinClicked does not wait for it.
        /// </summary>
        private async void CollectPrize(int sector)
        {
            Action<Profile, int> setPrize;

            if (_prizeOfSector.TryGetValue(sector, out setPrize) && _config.Wheel.Length > sector)
            {
                Func<RewardType> prizeType;
                _prizeTypeOfSector.TryGetValue(sector, out prizeType);

                // Free spins are tracked as a bonus, and paid spins as an exchange paid in gems.
                if (_isFree)
                {
                    _analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId,
                        BonusEvent.Category.SpinToWin, prizeType().ToString(), _config.Wheel[sector].Value));
                }
                else
                {
                    _analyticsService.TrackEvent(new ExchangeEvent(
                        _userInfoHolder, _exchangeId,
                        ExchangeScreen.Source.SpinToWin,
                        prizeType().ToString(), _config.Wheel[sector].Value,
                        Currency.Gems, 3
                        ));
                }

                // The prize value always comes from the config entry, so one action such as
                // AddCoins serves both coin sectors with different amounts.
                setPrize(_userInfo.Profile, _config.Wheel[sector].Value);
                // Description acts as a format string with the value as {0}. For example, "+{0}
                // coins" with 50 gives "+50 coins".
                var msg = string.Format(_config.Wheel[sector].Description, _config.Wheel[sector].Value);
                _toastSystem.ShowSpin2WinReward(msg);
                // Saving after the prize is applied and before the popup is awaited means the
                // award is stored even if the popup never completes.
                _userInfo.SaveProfile();
                await ShowWinPopup(sector);
            }
        }

        /// <summary>
        /// Returns the popup's task, or an already finished task when the sector has no reward type
        /// or config entry, so awaiting it never blocks in that case.
        /// </summary>
        private Task ShowWinPopup(int sector)
        {
            Func<RewardType> type;
            if (_prizeTypeOfSector.TryGetValue(sector, out type) && _config.Wheel.Length > sector)
            {
                return new WinPopup(_screenShower, _menuNodesFactory).Show(type(), _config.Wheel[sector].Value);
            }
            return Task.FromResult(NullType.Value);
        }

        /// <summary>
        /// Close runs first, so the screen is hidden and its handlers are detached before the
        /// awaiting caller resumes. TrySetResult ignores a repeat completion.
        /// </summary>
        private void OnCloseClicked()
        {
            SoundsCommon.PlayButtonClick();
            Close();
            _taskSource.TrySetResult(false);
        }


        /// <summary>
        /// Writes every config value to the view. Sectors without a text node silently ignore it.
        /// </summary>
        private void InitWheel()
        {
            for (int i = 0; i < _config.Wheel.Length; i++)
            {
                _view.SetSectorPrizeValue(i, _config.Wheel[i].Value);
            }
        }


        /// <summary>
        /// Free spins take priority. Gems are offered only when FreeSpins is zero or below.
        /// </summary>
        private void UpdatePaymentMode()
        {
            if (_userInfo.Profile.FreeSpins > 0)
            {
                _view.ModeFree();
                _view.SetFreeText(_userInfo.Profile.FreeSpins.ToString());
                _payForSpin = PayFree;
            }
            else
            {
                _view.ModeGems();
                _view.SetGemsText(_config.SpinCost.ToString());
                _payForSpin = PayGems;
            }
        }


        /// <summary>
        /// Returns true only if a free spin was left before the decrement. For example, 1 becomes 0
        /// and the call succeeds, while 0 becomes -1 and it fails.
        /// </summary>
        private bool PayFree()
        {
            _userInfo.Profile.FreeSpins--;
            _isFree = true;
            return _userInfo.Profile.FreeSpins >= 0;
        }


        /// <summary>
        /// canPay is captured before PayGems changes the balance, so it compares the balance from
        /// before this spin with the cost. For example, 5 gems against a cost of 3 gives true.
        /// </summary>
        private bool PayGems()
        {
            bool canPay = _userInfo.Profile.Gems - _config.SpinCost >= 0;
            _isFree = false;
            _userInfo.Profile.PayGems(_config.SpinCost);
            return canPay;
        }


        #region Generator
        /// <summary>
        /// Turns relative weights into a cumulative table and maps a random double onto it, so each
        /// sector is picked in proportion to its weight.
        /// </summary>
        private class SectorGenerator
        {
            private readonly double[] _normalProbabilities;

            public SectorGenerator(double[] probabilities)
            {
                _normalProbabilities = NormilizeProbabilities(probabilities);
            }


            /// <summary>
            /// An exact match returns its own index. Otherwise BinarySearch returns the complement
            /// of the first larger element's index, and ~ recovers it. For example, with [0.25,
            /// 0.5, 1.0], 0.3 gives ~1, which returns sector 1, and 0.25 returns sector 0.
            /// </summary>
            public int Next()
            {
                double random = RandomGenerator.GetDouble();
                int index = Array.BinarySearch(_normalProbabilities, random);

                // if item is found in the array
                if (index >= 0)
                {
                    return index;
                }
                
                // if item is not found in the array
                return ~index;
            }


            /// <summary>
            /// Builds running sums divided by the total, so the last entry is about 1. For example,
            /// weights [1, 1, 2] with sum 4 give [0.25, 0.5, 1.0]. An empty array fails on
            /// result[0].
            /// </summary>
            private static double[] NormilizeProbabilities(double[] probabilities)
            {
                var result = new double[probabilities.Length];
                var sum = probabilities.Sum();
                result[0] = probabilities[0] / sum;

                for (int i = 1; i < probabilities.Length; i++)
                {
                    result[i] = result[i - 1] + probabilities[i] / sum;
                }

                return result;
            }
        } 
        #endregion


        /// <summary>
        /// Detaches the controller from the view's events so later clicks no longer reach this
        /// controller.
        /// </summary>
        private void Close()
        {
            _screenShower.Hilde();
            _view.SpinBtnClicked -= OnSpinClicked;
            _view.BackBtnClicked -= OnCloseClicked;
        }
    }
}
