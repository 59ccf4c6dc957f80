/*
 * Runs the end-of-run popup that offers to continue, either free (when the profile has free
 * continues), paid with gems or coins priced by the restore count, or by watching a rewarded ad.
 * InitializeControls wires the buttons, picks a popup state name and starts a five-step countdown.
 * A click runs the payment inside WithPause, which stops Update from advancing the node while
 * paused. A granted continue sets _restoring, plays "case_anim" and raises Save, and the end of
 * that animation raises RepairAnimationDone with whether it was free. Without a continue, the end
 * of the popup's entry animation or an unaccepted touch closes it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading.Tasks;
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Challenge;
using BelviRen.Common.Utils;
using BelviRen.Lobby.Exchange;
using BelviRen.Menu;
using BelviRen.Play.Rivals;
using BelviRen.Utils;
using BelviRen.Advertising;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;

namespace BelviRen.Play.Hud.Popups
{
	internal class ContinuePopup : HudSubPanel
	{
		private ButtonNode _continueButton;
		private AbstractState _popupState;
		private AbstractState _repairState;
		private ButtonNode _additionalContinueButton;

		/// <summary>
		/// While true, Update skips base.Update, freezing the node's animations, including the
		/// countdown. It is set during a payment and while an ad plays.
		/// </summary>
		private bool _isPaused;
		/// <summary>
		/// Set once a continue is granted or an ad starts. It keeps the entry animation's end and
		/// stray touches from closing the popup.
		/// </summary>
		private bool _restoring;
		private bool _isFree;
		private Profile _profile;
		private LevelsConfig _levelsConfig;
		private GameConfig _gameConfig;
		private CurrenciesConfig _currenciesConfig;
		private int _restoresCount;
		/// <summary>
		/// Only assigned in InitMainCostButton, so it stays null on the free-continue path.
		/// </summary>
		private CurrenciesConfig.ContinuePrice _restoreCost;

		/// <summary>
		/// Event names for the "imageStates" node; the randomly chosen one also selects the loser
		/// sound.
		/// </summary>
		public readonly string[] States = {"again", "pathetick", "seriosly", "justQuit", "moveIt", "loser"};

		/// <summary>
		/// The current countdown step's action and handler are kept so DeinitializeControls can
		/// detach a step that is still pending.
		/// </summary>
		private Action _handler;
		private AbstractAction _action;
		private readonly ChallengeSystem _challengeSystem;
		private float _rivalDistance;
		private GameRival _rival;

		private AvatarHelper _avatarHelper;

		/// <summary>
		/// Both events start with empty handlers, so they can be raised with no subscriber.
		/// </summary>
		public event Action Save = () => { };
		public event Action<bool> RepairAnimationDone = (a) => { };
		private AdvertisingManager _advertisingManager;
		private ButtonNode _watchBtn;
		private readonly IConversionResolver _conversionResolver;
		private readonly IAnalyticsService _analyticsService;
		private readonly IUserInfoHolder _userInfoHolder;
		/// <summary>
		/// Generated once per popup, so the gem and coin conversion events from one popup share a
		/// token.
		/// </summary>
		private string _exchangeId;

		/// <summary>
		/// NotSet is also the value left when the free button was wired, and
		/// UnsubscribeContinueButton relies on that.
		/// </summary>
		private PriceButtonState _priceButtonState = PriceButtonState.NotSet;

		private enum PriceButtonState
		{
			OnlyCoins,
			OnlyGems,
			GemsAndCoins,
			NotSet,
		}

		private enum PriceButton
		{
			Coins,
			Gems,
			Free
		}

		[SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse")]
		private async void OnContinueButtonClicked(PriceButton button)
		{
			SoundsCommon.PlayButtonClick();
			if (button == PriceButton.Free)
			{
				await WithPause(FreeContinue);
			}
			else if (button == PriceButton.Gems)
			{
				await WithPause(GemsContinue);
			}
			else if (button == PriceButton.Coins)
			{
				await WithPause(CoinsContinue);
			}
			// Read after the await because Continue or FreeContinue set it during the payment. If
			// a payment fails it stays false, so no repair animation or Save happens.
			if (_restoring)
			{
				_node.StateMachine.SendEvent(new ParamEvent<string>("case_anim"));
				Save();
			}
		}

		public ContinuePopup(ChallengeSystem challengeSystem, IConversionResolver converionsResolver, IAnalyticsService analyticsService, IUserInfoHolder userInfoHolder)
		{
			_challengeSystem = challengeSystem;
			_conversionResolver = converionsResolver;
			_analyticsService = analyticsService;
			_userInfoHolder = userInfoHolder;
			_profile = _userInfoHolder.Profile;
			_exchangeId = EventTokenGenerator.GenerateEventToken();
		}

		/// <summary>
		/// CreateNode and InitializeControls read these fields, so they are stored before the base
		/// Create call.
		/// </summary>
		public void Create(GameRival rival, float rivalDistance, int restoresCount, MenuNodesFactory menuNodesFactory, CurrenciesConfig currenciesConfig, LevelsConfig levelsConfig, GameConfig gameConfig, AdvertisingManager advertisingManager)
		{
			_rivalDistance = rivalDistance;
			_rival = rival;
			_levelsConfig = levelsConfig;
			_gameConfig = gameConfig;
			_currenciesConfig = currenciesConfig;
			_restoresCount = restoresCount;
			_advertisingManager = advertisingManager;
			Create(menuNodesFactory, null);
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			// The rival layout is requested only when the distance is positive and a rival exists.
			return menuNodesFactory.CreateContinueNode(_rivalDistance > 0 && _rival != null);
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroySaveRaceNode(node);
		}

		protected override void InitializeControls(Node node)
		{
			var imageStates = node.FindById<Node>("imageStates");
			int random = 0;
			if (imageStates != null)
			{
				// If there is no "imageStates" node, random stays 0, so the loser sound uses the
				// first state name.
				random = RandomGenerator.Next(0, States.Length);
				imageStates.StateMachine.SendEvent(new ParamEvent<string>(States[random]));
			}

			_continueButton = node.FindById<ButtonNode>("saveBtn");
			_additionalContinueButton = node.FindById<ButtonNode>("coinBtn");
			_watchBtn = node.FindById<ButtonNode>("watchBtn");

			if (_watchBtn != null)
			{
				_watchBtn.Clicked += OnWatchClicked;
			}

			// A free continue takes priority: skipping InitMainCostButton leaves _restoreCost null
			// and _priceButtonState NotSet.
			if (_profile.FreeContinue > 0)
			{
				InitFreeButton();
			}
			else
			{
				InitMainCostButton();
			}
			
			InitAdditionalCostButton();

			// Must run after the cost button setup, because the chosen state depends on
			// _priceButtonState.
			string stateString = GetPopupStateString();
			node.StateMachine.SendEvent(new ParamEvent<string>(stateString));
			_popupState = node.StateMachine.FindStateById(stateString);
			_popupState.EnterAction.Done += OnAnimationDone;

			_repairState = node.StateMachine.FindStateById("case_anim");
			_repairState.EnterAction.Done += OnRepairAnimationDone;

			var rivalAvatar = node.FindById<Node>("txtUser");
			if (rivalAvatar != null)
			{

				var rivalAvatarNode = _menuNodesFactory.CreateFriendAvatarNode();

				var rivalName = rivalAvatar.FindById<BitmapTextNode>("userName");
				var distance = rivalAvatar.FindById<BitmapTextNode>("distance");
				var avatarNode = node.FindById<Node>("avatar");
				_avatarHelper = new AvatarHelper(avatarNode, rivalAvatarNode);
				// Avatar priority: a bot avatar if BotId is set, otherwise the default male state
				// when there is no icon, otherwise the rival's texture.
				if (_rival.BotId != 0)
				{
					_avatarHelper.SetBotAvatar(_rival.BotId);
				}
				else if (_rival.Icon == null)
				{
					_avatarHelper.SetState(AvatarHelper.State.MalePassed);
				}
				else
				{
					_avatarHelper.SetTexture(_rival.Icon);
				}

				rivalName.EditedLine.Text = _rival.Name;
				distance.EditedLine.Text = _rivalDistance.ToString(CultureInfo.InvariantCulture);
			}

			var timerObject = node.FindById("timer");
			// The countdown runs through states "5" down to "1".
			HandleTimer(timerObject.StateMachine, 5);

			_advertisingManager.AdvertisingCompleted += OnAdvertisingCompleted;
			_advertisingManager.AdvertisingClosed += OnAdvertisingClosed;
			GameSounds.PlayLooserSound(States[random]);
		}

		private void InitFreeButton()
		{
			var moneyGems = _continueButton.FindById<Node>("moneyGems");
			moneyGems.StateMachine.SendEvent(new ParamEvent<string>("money"));
			_continueButton.Clicked += ContinueForFree;
		}

		private void InitMainCostButton()
		{			
			var moneyGems = _continueButton.FindById<Node>("moneyGems");
			moneyGems.SendEvent(new ParamEvent<string>("diamond"));
			var diamonds = _continueButton.FindById<TextRendererNode>("diamonds");
			var dimondCoin = _continueButton.FindById<Node>("dimondCoin");

			// The price grows with the number of earlier restores passed in through Create.
			_restoreCost = _currenciesConfig.GetContinueCost(_restoresCount);

			_priceButtonState = GetPriceButtonState();
			// Both gem states show the gem price on the main button; in the GemsAndCoins case the
			// coin price appears on the additional button.
			switch (_priceButtonState)
			{
				case PriceButtonState.OnlyCoins:
					diamonds.EditedLine.Text = _restoreCost.Coins.ToCommaSeparatedString();
					dimondCoin.StateMachine.SendEvent(new ParamEvent<string>("coin"));
					_continueButton.Clicked += ContinueForCoins;
					break;
				case PriceButtonState.GemsAndCoins:
				case PriceButtonState.OnlyGems:
					_continueButton.StateMachine.SendEvent(new ParamEvent<string>("diamond"));
					diamonds.EditedLine.Text = _restoreCost.Gems.ToCommaSeparatedString();
					_continueButton.Clicked += ContinueForGems;
					break;
			}
		}

		private void InitAdditionalCostButton()
		{
			var moneyGems = _additionalContinueButton.FindById<Node>("moneyGems");
			moneyGems.SendEvent(new ParamEvent<string>("diamond"));
			_additionalContinueButton.StateMachine.SendEvent(new ParamEvent<string>("coin"));
			var diamonds = _additionalContinueButton.FindById<TextRendererNode>("diamonds");
			var dimondCoin = _additionalContinueButton.FindById<Node>("dimondCoin");

			// Null when the free button was wired, so the price text is left unchanged.
			if (_restoreCost != null)
			{
				diamonds.EditedLine.Text = _restoreCost.Coins.ToCommaSeparatedString();				
			}

			dimondCoin.StateMachine.SendEvent(new ParamEvent<string>("coin"));
			_additionalContinueButton.Clicked += ContinueForCoins;
		}

		private void ContinueForCoins()
		{
			OnContinueButtonClicked(PriceButton.Coins);
		}

		private void ContinueForGems()
		{ 
			OnContinueButtonClicked(PriceButton.Gems);
		}

		private void ContinueForFree()
		{
			OnContinueButtonClicked(PriceButton.Free);
		}

		/// <summary>
		/// Examples: Coins 0 and Gems 10 gives OnlyGems; Coins 500 and Gems 0 gives OnlyCoins; both
		/// non-zero gives GemsAndCoins; both zero throws.
		/// </summary>
		private PriceButtonState GetPriceButtonState()
		{
			if (_restoreCost.Coins == 0 && _restoreCost.Gems != 0)
			{
				return PriceButtonState.OnlyGems;
			}
			if (_restoreCost.Coins != 0 && _restoreCost.Gems == 0)
			{
				return PriceButtonState.OnlyCoins;
			}
			if (_restoreCost.Coins != 0 && _restoreCost.Gems != 0)
			{
				return PriceButtonState.GemsAndCoins;
			}
			throw new ArgumentException(string.Format("Prices for continue popup have incorrect values at restore cost level: {0}", _restoreCost));
		}

		/// <summary>
		/// Example: FreeContinue 0, restoresCount 0, an ad available and unlocked, and GemsAndCoins
		/// gives "3btn". With restoresCount 1, the same prices give "2btn".
		/// </summary>
		private string GetPopupStateString()
		{
			if (_profile.FreeContinue > 0)
			{
				return "popup";
			}
			if (_restoresCount == 0 && _advertisingManager.IsAdAvailable() && IsAdUnlocked())
			{
				if (_priceButtonState == PriceButtonState.GemsAndCoins)
				{
					return "3btn";
				}
				return "popupWatch";
			}
			else if (_priceButtonState == PriceButtonState.GemsAndCoins)
			{
				return "2btn";
			}
			else
			{
				return "popup";				
			}
		
		}

		private bool IsAdUnlocked()
		{
			// Ads are offered only from the configured level onward and while this session's
			// watched-video count is below the configured maximum.
			return _levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.RewardedVideosAvailableFromLevel, _profile.Level)
			       && _profile.RewardedVideoCounter < _gameConfig.MaxRewardedVideoPerSession;
		}

		/// <summary>
		/// Closing an ad without finishing it clears _restoring, so the popup can close again.
		/// </summary>
		private void OnAdvertisingClosed()
		{
			_isPaused = false;
			_restoring = false;
		}

		/// <summary>
		/// _restoring is still true from OnWatchClicked, so a finished ad leads straight into the
		/// repair animation and Save.
		/// </summary>
		private void OnAdvertisingCompleted(IAdvertisingProvider provider)
		{
			_challengeSystem.OnWatchVideoContinue();
			_profile.RewardedVideoCounter++;
			_isPaused = false;
			_node.StateMachine.SendEvent(new ParamEvent<string>("case_anim"));
			Save();
		}

		/// <summary>
		/// Each step sends the countdown number as a state name, waits for that state's entry
		/// action to finish, then recurses with one less. At zero it stops. The handler removes
		/// itself first, so each step's action triggers only one further step.
		/// </summary>
		private void HandleTimer(BaseState state, int countdown)
		{
			if (countdown == 0)
			{
				return;
			}
			var stringCountdown = countdown.ToString();
			var anim = state.FindStateById(stringCountdown);
			state.SendEvent(new ParamEvent<string>(stringCountdown));
			_action = anim.EnterAction;
			_handler = () =>
				{
					_action.Done -= _handler;
					HandleTimer(state, countdown - 1);
					SoundsCommon.PlayContinueCountdown();
				};

			_action.Done += _handler;
		}

		protected override void DeinitializeControls(Node node)
		{
			// Removes whichever handler the main button received, based on _priceButtonState.
			UnsubscribeContinueButton();
			_additionalContinueButton.Clicked -= ContinueForCoins;
			_popupState.EnterAction.Done -= OnAnimationDone;
			_repairState.EnterAction.Done -= OnRepairAnimationDone;

			if (_watchBtn != null)
			{
				_watchBtn.Clicked -= OnWatchClicked;
			}

			_advertisingManager.AdvertisingClosed -= OnAdvertisingClosed;
			_advertisingManager.AdvertisingCompleted -= OnAdvertisingCompleted;

			if (_action != null)
			{
				_action.Done -= _handler;
			}
			if (_avatarHelper != null)
			{
				// Disposes the avatar created for the rival layout.
				_avatarHelper.Parent.RemoveChild(_avatarHelper, ComponentRemoveMode.Dispose);
			}
		}

		private void UnsubscribeContinueButton()
		{
			switch (_priceButtonState)
			{
				case PriceButtonState.OnlyCoins:
					_continueButton.Clicked -= ContinueForCoins;
					break;
				case PriceButtonState.OnlyGems:
				case PriceButtonState.GemsAndCoins:
					_continueButton.Clicked -= ContinueForGems;
					break;
				// NotSet here means InitFreeButton ran, so the free handler is the one to remove.
				case PriceButtonState.NotSet:
					_continueButton.Clicked -= ContinueForFree;
					break;
			}
		}

		/// <summary>
		/// Once the popup's entry animation ends, the popup closes unless a continue is in
		/// progress.
		/// </summary>
		private void OnAnimationDone()
		{
			if (!_restoring)
			{
				FireClose();
			}
		}

		private void OnRepairAnimationDone()
		{
			RepairAnimationDone(_isFree);
		}

		/// <summary>
		/// _restoring is set before the ad starts, so touches during the ad do not close the popup.
		/// </summary>
		private void OnWatchClicked()
		{
			_restoring = true;
			_advertisingManager.PlayAd();
			_isPaused = true;
		}

		private async Task WithPause(Func<Task> action)
		{
			_isPaused = true;
			await action();
			_isPaused = false;
		}

		/// <summary>
		/// The task completes when the conversion resolver runs the callback. On a successful
		/// payment, InvokeConversionResolved runs before the task is returned, so the awaiting
		/// caller resumes only after Continue has set _restoring. On a failed payment, completion
		/// waits for a later resolution.
		/// </summary>
		private Task GemsContinue()
		{
			var tcs = new TaskCompletionSource<VoidType>();
			_conversionResolver.DoAfterConversionResolved(() => tcs.TrySetResult(VoidType.Value));
			if (_profile.PayGems(_restoreCost.Gems))
			{
				_analyticsService.TrackEvent(new ConversionEvent(
					_userInfoHolder,
					_exchangeId,
					ExchangeScreen.Source.PopUp,
					"Continue",
					1,
					BelviRen.Common.Lobby.Shop.Enums.Currency.Gems,
					_restoreCost.Gems,
					_userInfoHolder.RaceId));
				_conversionResolver.InvokeConversionResolved();
				Continue();
			}
			return tcs.Task;
		}

		private Task CoinsContinue()
		{
			var tcs = new TaskCompletionSource<VoidType>();
			_conversionResolver.DoAfterConversionResolved(() => tcs.TrySetResult(VoidType.Value));
			if (_profile.PayCoins(_restoreCost.Coins))
			{
				_analyticsService.TrackEvent(new ConversionEvent(
					_userInfoHolder,
					_exchangeId,
					ExchangeScreen.Source.PopUp,
					"Continue",
					1,
					BelviRen.Common.Lobby.Shop.Enums.Currency.Coins,
					_restoreCost.Coins,
					_userInfoHolder.RaceId));
				_conversionResolver.InvokeConversionResolved();
				Continue();
			}
			return tcs.Task;
		}

		/// <summary>
		/// Completes at once; it spends one free continue and marks the repair as free.
		/// </summary>
		private Task FreeContinue()
		{
			_profile.FreeContinue--;
			_restoring = true;
			_isFree = true;
			_challengeSystem.OnFreeContinue();
			return Task.FromResult(VoidType.Value);
		}

		private void Continue()
		{
			_restoring = true;
			_isFree = false;
			_challengeSystem.OnBuyContinue();
		}

		public override void Update(GameTime time)
		{
			if (_isPaused)
			{
				return;
			}
			base.Update(time);
		}

		/// <summary>
		/// A touch that no child accepted closes the popup unless a continue is in progress.
		/// </summary>
		public override void SendEvent(AbstractTouchEvent e)
		{
			base.SendEvent(e);
			if (e is TouchEvent && !e.IsAccepted && !_restoring)
			{
				FireClose();
			}
		}
	}
}
