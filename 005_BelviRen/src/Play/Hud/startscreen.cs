/*
 * Runs the pre-race booster panel: three buttons that each toggle one booster on or off. Each
 * booster is paid from the profile's free stock first and from gems otherwise, and the same source
 * is refunded when it is toggled off. Create stores the profile and the price config.
 * InitializeControls then finds the buttons, fills their price and free-count labels, and wires
 * clicks to the three Buy methods. SendEvent closes the panel on any touch outside the booster and
 * top-panel buttons, and the enable and free flags record each booster's choice and how it was
 * paid.
 */
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Menu;
using BelviRen.Utils;

namespace BelviRen.Play.Hud
{
	internal class StartScreen : HudSubPanel
	{
        /// <summary>
        /// Only QuickStart changes which state names GetSelectState and GetUpState return; the
        /// other two types always get the default names.
        /// </summary>
        public enum BoosterType
        {
            BoosterTime = 0,
            QuickStart = 1,
            DoubleScore = 2
        }

        private CurrenciesConfig _currenciesConfig;

        private ButtonNode _quickStart;
        private ButtonNode _timeBooster;
        private ButtonNode _doubleScore;

        private ButtonNode _livesBtn;
	    private ButtonNode _coinsBtn;
	    private ButtonNode _gemsBtn;

        private Profile _profile;
	    /// <summary>
	    /// Each booster has a pair of flags: enable means it is selected, and free means it came
	    /// from the profile's stock rather than gems, which decides what a second click refunds.
	    /// </summary>
	    private bool _enableDoubleScore;
	    private bool _freeDoubleScore;

	    private bool _enableTimeBooster;
	    private bool _freeTimeBooster;

	    private bool _enableQuickStart;
	    private bool _freeQuickStart;

        /// <summary>
        /// After a booster is toggled off, its free flag keeps its last value even though the
        /// booster is no longer enabled.
        /// </summary>
        public bool IsQuickStartEnabled { get { return _enableQuickStart; } }
        public bool IsTimeBoosterEnabled { get { return _enableTimeBooster; } }
        public bool IsDoubleScoreEnabled { get { return _enableDoubleScore; } }
        public bool IsQuickStartFree { get { return _freeQuickStart; } }
        public bool IsTimeFree { get { return _freeTimeBooster; } }
	    public bool IsDoubleScoreFree { get { return _freeDoubleScore; } }

	    public StartScreen()
	    {
	        
	    }
    
        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateStartScreenNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyStartScreenNode(node);
		}

		protected override void InitializeControls(Node node)
		{
			_quickStart = node.FindById<ButtonNode>("quick_start");
			_timeBooster = node.FindById<ButtonNode>("booster_time");
            _doubleScore = node.FindById<ButtonNode>("x2_score");
            
            // The top-panel buttons are kept only so SendEvent can count touches on them as inside
            // the panel.
            _livesBtn = _topPanel.GetLives();
	        _coinsBtn = _topPanel.GetCoins();
	        _gemsBtn = _topPanel.GetGems();

            // Reads _currenciesConfig and _profile, so the four-argument Create must have assigned
            // them first; each profile stock count decides whether its button opens in the free or
            // the paid state.
            SetPrice(_quickStart, _currenciesConfig.QuickStart, _profile.GetAhead, BoosterType.QuickStart);
            SetPrice(_timeBooster, _currenciesConfig.BoosterTime, _profile.BoosterTime, BoosterType.BoosterTime);
            SetPrice(_doubleScore, _currenciesConfig.DoubleScore, _profile.DoubleScore, BoosterType.DoubleScore);

            _quickStart.Clicked += BuyQuickStart;
			_timeBooster.Clicked += BuyTimeBooster;
            _doubleScore.Clicked += BuyDoubleScore;

			base.InitializeControls(node);
		}

		public override void SendEvent(Pulse.Events.AbstractTouchEvent touchEvent)
		{
			// Touches on any of the six buttons are passed to the base handler; a touch anywhere
			// else closes the panel instead.
			if (IsButtonEvent(touchEvent, _quickStart) || 
				IsButtonEvent(touchEvent, _timeBooster) || IsButtonEvent(touchEvent, _doubleScore) ||
				IsButtonEvent(touchEvent, _livesBtn) || IsButtonEvent(touchEvent, _coinsBtn) || IsButtonEvent(touchEvent, _gemsBtn))
				base.SendEvent(touchEvent);
			else
				FireClose();
		}
	
		private bool IsButtonEvent(Pulse.Events.AbstractTouchEvent touchEvent, Node node)
		{
			// Turns the touch into an offset from the node's world position, truncated to whole
			// units, before testing the touchable area; a touch at (120, 80) on a node at (100,
			// 50) tests the point (20, 30).
			Pulse.Vector2D p = new Pulse.Vector2D(touchEvent.Touch.Location.X, touchEvent.Touch.Location.Y) - node.TransformModel.WorldPosition; 
			if (node.TouchableArea.Contains(new Pulse.Point((int)p.X, (int)p.Y))) 
				return true;
			
			return false;
		}

	    private void BuyDoubleScore()
	    {
	        SoundsCommon.PlayButtonClick();

            // A second click undoes the purchase: one item goes back to the free stock if it came
            // from there, otherwise the price is returned with AddGems, and the button goes back
            // to the up state that matches how it was paid.
            if (_enableDoubleScore)
            {
                _enableDoubleScore = false;
                if (_freeDoubleScore)
                    _profile.DoubleScore++;
                else
                    _profile.AddGems(_currenciesConfig.DoubleScore, false);

                _doubleScore.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(GetUpState(BoosterType.DoubleScore, _freeDoubleScore)));
            }
            else
            {
                // Selecting takes from the free stock first and charges gems only when the stock
                // is zero. If PayGems returns false, the flags stay unset and the button keeps its
                // up state. With a stock of 2, a click leaves 1 and marks the booster free.
                if (_profile.DoubleScore > 0)
                {
                    _profile.DoubleScore--;
                    _enableDoubleScore = true;
                    _freeDoubleScore = true;
                }
                else if (_profile.PayGems(_currenciesConfig.DoubleScore))
                {
                    _enableDoubleScore = true;
                    _freeDoubleScore = false;
                }

                if (_enableDoubleScore)
                {
                    _doubleScore.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(GetSelectState(BoosterType.DoubleScore)));
                }
            }
        }
        
		private void BuyTimeBooster()
		{
		    SoundsCommon.PlayButtonClick();

		    // Same toggle as BuyDoubleScore, using the BoosterTime stock and price.
		    if (_enableTimeBooster)
			{
				_enableTimeBooster = false;

				if (_freeTimeBooster)
					_profile.BoosterTime++;
				else
                    _profile.AddGems(_currenciesConfig.BoosterTime, false);

				_timeBooster.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(GetUpState(BoosterType.BoosterTime, _freeTimeBooster)));
			}
			else
			{
				if (_profile.BoosterTime > 0)
				{
					_profile.BoosterTime--;
					_enableTimeBooster = true;
					_freeTimeBooster = true;
				}
				else if (_profile.PayGems(_currenciesConfig.BoosterTime))
				{
					_enableTimeBooster = true;
					_freeTimeBooster = false;
				}

				if (_enableTimeBooster)
				{
                    _timeBooster.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(GetSelectState(BoosterType.BoosterTime)));
				}
			}
		}

		private void BuyQuickStart()
		{
		    SoundsCommon.PlayButtonClick();

			// Same toggle as BuyDoubleScore, using the GetAhead stock and the QuickStart price.
			if (_enableQuickStart)
			{
				_enableQuickStart = false;

				if (_freeQuickStart)
					_profile.GetAhead++;
				else
                    _profile.AddGems(_currenciesConfig.QuickStart, false);

				_quickStart.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(GetUpState(BoosterType.QuickStart, _freeQuickStart)));
			}
			else
			{
				if (_profile.GetAhead > 0)
				{
					_profile.GetAhead--;
					_enableQuickStart = true;
					_freeQuickStart = true;
				}
				else if (_profile.PayGems(_currenciesConfig.QuickStart))
				{
					_enableQuickStart = true;
					_freeQuickStart = false;
				}

				if (_enableQuickStart)
			    {
                    _quickStart.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(GetSelectState(BoosterType.QuickStart)));
				}
			}
		}

	    /// <summary>
	    /// Returns select2 instead of select only for QuickStart while SelectedVehicle equals 5.
	    /// </summary>
	    private string GetSelectState(BoosterType type)
	    {
	        return _profile.SelectedVehicle == 5 && type == BoosterType.QuickStart ? "select2" : "select";
	    }

        /// <summary>
        /// Stores the profile and prices before the base Create, because InitializeControls
        /// dereferences both fields.
        /// </summary>
        public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel, Profile profile, CurrenciesConfig currenciesConfig)
        {
            _profile = profile;
            _currenciesConfig = currenciesConfig;
            Create(menuNodesFactory, topPanel);
        }

        /// <summary>
        /// The free label is written only when the stock is positive; otherwise it keeps the text
        /// the scene already had. The state sent marks the button free only when freeCount is above
        /// zero.
        /// </summary>
        private void SetPrice(ButtonNode button, int price, int freeCount, BoosterType type)
        {
            var priceTextNode = button.FindById<TextRendererNode>("price");
            priceTextNode.EditedLine.Text = price.ToCommaSeparatedString();

            if (freeCount > 0)
            {
                var freeTextNode = button.FindById<TextRendererNode>("free");
                freeTextNode.EditedLine.Text = freeCount.ToCommaSeparatedString();
            }

            button.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>(GetUpState(type, (freeCount > 0))));
        }

        /// <summary>
        /// Free buttons get up2, or up4 for QuickStart with SelectedVehicle 5. Paid buttons get up,
        /// or up3 in that same case.
        /// </summary>
        private string GetUpState(BoosterType type, bool isFree)
        {
            if (isFree)
                return _profile.SelectedVehicle == 5 && type == BoosterType.QuickStart ? "up4" : "up2";
            return _profile.SelectedVehicle == 5 && type == BoosterType.QuickStart ? "up3" : "up";
        }
	}
}
