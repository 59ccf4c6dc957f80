/*
 * Runs the start-screen HUD panel, where three pre-round boosts (quick start, time booster, double
 * score) are switched on and off by clicking their buttons. Selecting a boost first spends one
 * stored free use from the Profile count; if there is none, it charges its gem price from
 * CurrenciesConfig. Deselecting gives back exactly what was spent, either the free use or the
 * gems. Create must run so that _profile and _currenciesConfig are set before InitializeControls
 * reads them. A touch outside all six buttons closes the panel, and other code reads the chosen
 * boosts through the Is...Enabled properties.
 */
using System;
using Pulse;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Menu;
using BelviRen.Play.Configs;
using BelviRen.Play.Exchange;
using BelviRen.Utils;
using Vector2 = Pulse.Vector2D;

namespace BelviRen.Play.Hud
{
	class StartScreen : HudSubPanel
	{
		CurrenciesConfig _currenciesConfig;
		ButtonNode _quickStart;
		ButtonNode _timeBooster;
		ButtonNode _doubleScore;
		ButtonNode _livesBtn, _coinsBtn, _gemsBtn;
		Profile _profile;
		/// <summary>
		/// Each _enable flag records whether a boost is currently selected. The matching _free flag
		/// records whether it was paid with a stored free use (true) or with gems (false), so
		/// deselecting refunds in the same currency.
		/// </summary>
		bool _enableDoubleScore;
		bool _freeDoubleScore;
		bool _enableTimeBooster;
		bool _freeTimeBooster;
		bool _enableQuickStart;
		bool _freeQuickStart;

		public bool IsQuickStartEnabled
		{
			get { return _enableQuickStart; }
		}

		public bool IsTimeBoosterEnabled
		{
			get { return _enableTimeBooster; }
		}

		public bool IsDoubleScoreEnabled
		{
			get { return _enableDoubleScore; }
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
            var node = menuNodesFactory.CreateStartScreenNode();
		    return node;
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

			// The top panel's lives, coins and gems buttons are kept so that touches on them are
			// forwarded to the base panel and do not count as outside touches that close it.
			_livesBtn = _topPanel.GetLives();
			_coinsBtn = _topPanel.GetCoins();
			_gemsBtn = _topPanel.GetGems();

			// Quick start shows its stored count from Profile.GetAhead, which is the same counter
			// BuyQuickStart spends and refunds.
			SetPrice(_quickStart, _currenciesConfig.QuickStart, _profile.GetAhead);
			SetPrice(_timeBooster, _currenciesConfig.BoosterTime, _profile.BoosterTime);
			SetPrice(_doubleScore, _currenciesConfig.DoubleScore, _profile.DoubleScore);

			_quickStart.Clicked += BuyQuickStart;
			_timeBooster.Clicked += BuyTimeBooster;
			_doubleScore.Clicked += BuyDoubleScore;

			base.InitializeControls(node);
		}

		/// <summary>
		/// A touch that falls outside all six buttons closes the panel and is not forwarded to the
		/// base panel. For example, a tap on empty screen calls FireClose, while a tap on the gems
		/// button reaches base.SendEvent.
		/// </summary>
		public override void SendEvent(AbstractTouchEvent touchEvent)
		{
			if (!IsButtonEvent(touchEvent, _quickStart) &&
				!IsButtonEvent(touchEvent, _timeBooster) &&
				!IsButtonEvent(touchEvent, _doubleScore) &&
				!IsButtonEvent(touchEvent, _livesBtn) &&
				!IsButtonEvent(touchEvent, _coinsBtn) &&
				!IsButtonEvent(touchEvent, _gemsBtn))
			{
				FireClose();
			}
			else
			{
				base.SendEvent(touchEvent);
			}
		}

		bool IsButtonEvent(AbstractTouchEvent touchEvent, Node node)
		{
			// The touch is turned into node-local coordinates by subtracting the node's world
			// position, then truncated to ints for the Point hit test against TouchableArea.
			Vector2 topRightPoint = new Vector2((float)touchEvent.Touch.Location.X, (float)touchEvent.Touch.Location.Y) - node.TransformModel.WorldPosition;
			if (node.TouchableArea.Contains(new Point((int)topRightPoint.X, (int)topRightPoint.Y)))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Works as a toggle. When the boost is selected, a click refunds it: a free use goes back
		/// to the count with state "up2", or gems go back with state "up". When it is not selected,
		/// a free use is spent if one exists, otherwise PayGems is tried. If DoubleScore is 0 and
		/// PayGems returns false, the boost stays off and no "select" event is sent.
		/// </summary>
		void BuyDoubleScore()
		{
			SoundsCommon.PlayButtonClick();

			if (_enableDoubleScore)
			{
				_enableDoubleScore = false;
				if (_freeDoubleScore)
				{
					_profile.DoubleScore++;
					_doubleScore.StateMachine.SendEvent(new ParamEvent<string>("up2"));
				}
				else
				{
					_doubleScore.StateMachine.SendEvent(new ParamEvent<string>("up"));
					_profile.AddGems(_currenciesConfig.DoubleScore, false);
				}
			}
			else
			{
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
					_doubleScore.StateMachine.SendEvent( new ParamEvent<string>("select") );
				}
			}
		}

		/// <summary>
		/// Uses the same toggle and refund rules as BuyDoubleScore, applied to Profile.BoosterTime
		/// and the BoosterTime price.
		/// </summary>
		void BuyTimeBooster()
		{
			SoundsCommon.PlayButtonClick();

			if (_enableTimeBooster)
			{
				_enableTimeBooster = false;
				if (_freeTimeBooster)
				{
					_profile.BoosterTime++;
					_timeBooster.StateMachine.SendEvent(new ParamEvent<string>("up2"));
				}
				else
				{
					_timeBooster.StateMachine.SendEvent(new ParamEvent<string>("up"));
					_profile.AddGems(_currenciesConfig.BoosterTime, false);
				}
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
					_timeBooster.StateMachine.SendEvent(new ParamEvent<string>("select"));
				}
			}
		}

		/// <summary>
		/// Uses the same toggle and refund rules, applied to Profile.GetAhead and the QuickStart
		/// price.
		/// </summary>
		void BuyQuickStart()
		{
			SoundsCommon.PlayButtonClick();

			if (_enableQuickStart)
			{
				_enableQuickStart = false;
				if (_freeQuickStart)
				{
					_profile.GetAhead++;
					_quickStart.StateMachine.SendEvent(new ParamEvent<string>("up2"));
				}
				else
				{
					_quickStart.StateMachine.SendEvent(new ParamEvent<string>("up"));
					_profile.AddGems(_currenciesConfig.QuickStart, false);
				}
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
					_quickStart.StateMachine.SendEvent(new ParamEvent<string>("select"));
				}
			}
		}

		public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel, Profile profile, CurrenciesConfig currenciesConfig)
		{
			_profile = profile;
			_currenciesConfig = currenciesConfig;
			base.Create(menuNodesFactory, topPanel);
		}

		/// <summary>
		/// Always writes the gem price text. Only when free uses remain does it switch the button
		/// to the "up2" state and show the count. With freeCount 0, the "free" text is left as it
		/// was.
		/// </summary>
		void SetPrice(ButtonNode button, int price, int freeCount)
		{
			var textNode = button.FindById<TextRendererNode>("price");
			textNode.EditedLine.Text = price.ToCommaSeparatedString();

			if (freeCount > 0)
			{
                // activate free
				button.StateMachine.SendEvent(new ParamEvent<string>("up2"));

				var freeText = button.FindById<TextRendererNode>("free");
				freeText.EditedLine.Text = freeCount.ToCommaSeparatedString();
			}
		}
	}
}
