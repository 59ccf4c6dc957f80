/*
 * Drives the lobby's top bar, which shows lives, gems and coins and raises an exchange event when
 * one of their buttons is clicked. At construction it caches the three profile values and writes
 * them as text. On the holder's ProfileChanged it compares each new value with the cached one. A
 * rise is counted up with a TextAnimator while the button sits in its "anim" state; the animator's
 * Done returns the button to "up", and any other change is written straight away. Update(GameTime)
 * must run every frame, since the animators only advance there.
 */
using System;

using Pulse;
using Pulse.Events;
using Pulse.Scene;
using Pulse.Graphics.Batching;

using BelviRen.Common;
using BelviRen.Social.Services;
using BelviRen.Menu;

using BelviRen.Utils;
using BelviRen.Common.Social.Analytics.Events;

namespace BelviRen.Lobby
{
	public class TopPanel
	{
		/// <summary>
		/// One animator per counter, so all three can count up at once without sharing progress.
		/// </summary>
		readonly TextAnimator _livesAnimator = new TextAnimator ();
		readonly TextAnimator _gemsAnimator = new TextAnimator ();
		readonly TextAnimator _coinsAnimator = new TextAnimator ();

		Node _node;
		TextRendererNode _lives;
		TextRendererNode _gems;
		TextRendererNode _coins;

		readonly IUserInfoHolder _userInfoHolder;

		/// <summary>
		/// Last value shown for each counter. It is the start value of an animation and the
		/// baseline for spotting a rise on the next profile change.
		/// </summary>
		int _coinsCount;
		int _gemsCount;
		int _livesCount;

		ButtonNode _livesBtn;
		ButtonNode _coinsBtn;
		ButtonNode _gemsBtn;

		/// <summary>
		/// Defaults to MainPage and is changed only through SetInitiator and ClearInitiator; this
		/// class only stores it and exposes it.
		/// </summary>
		GenericEvent.EventInitiator _eventInitiator;

		public event Action ExchangeLives;
		public event Action ExchangeDiamonds;
		public event Action ExchangeCoins;

		public TopPanel (MenuNodesFactory menuNodesFactory, IUserInfoHolder userInfoHolder)
		{
			_eventInitiator = GenericEvent.EventInitiator.MainPage;
			_userInfoHolder = userInfoHolder;
			Create (menuNodesFactory);

		}

		public GenericEvent.EventInitiator EventInitiator
		{
			get{ return _eventInitiator; }
		}

		void Create (MenuNodesFactory menuNodesFactory)
		{
			// The race id is cleared every time the bar is built, before any node is looked up.
			_userInfoHolder.ClearRaceId ();

			_node = menuNodesFactory.CreateTopBarNode ();

			_livesBtn = _node.FindById<ButtonNode> ("livesBtn");
			_livesBtn.Clicked += OnBuyLives;
			_gemsBtn = _node.FindById<ButtonNode> ("diamondsBtn");
			_gemsBtn.Clicked += OnBuyGems;
			_coinsBtn = _node.FindById<ButtonNode> ("coinsBtn");
			_coinsBtn.Clicked += OnBuyCoins;

			_lives = _node.FindById<TextRendererNode> ("lives");
			_gems = _node.FindById<TextRendererNode> ("diamonds");
			_coins = _node.FindById<TextRendererNode> ("coins");

			// The holder passes two flags, the first for gems and the second for lives; coins take
			// no flag.
			_userInfoHolder.ProfileChanged += (gemsAnimation,livesAnimation) => ProfileChanged(gemsAnimation, livesAnimation);

			_coinsCount = _userInfoHolder.Profile.Coins;
			_livesCount = _userInfoHolder.Profile.Lives;
			_gemsCount = _userInfoHolder.Profile.Gems;



			// Each Done handler sends "up" to undo the "anim" state that the matching Update
			// method sent when the count-up began.
			_coinsAnimator.Done += () => 
			{
				_coinsBtn.StateMachine.SendEvent(new ParamEvent<string>("up"));

			};
			_gemsAnimator.Done += () => 
			{
				_gemsBtn.StateMachine.SendEvent(new ParamEvent<string>("up"));
			};
			_livesAnimator.Done += () => 
			{
				_livesBtn.StateMachine.SendEvent(new ParamEvent<string>("up"));
			};


			// Fills all three labels at once, so nothing is animated when the bar first appears.
			Update ();
		}

		public void SetInitiator(GenericEvent.EventInitiator initiator)
		{
			_eventInitiator = initiator;
		}

		public void ClearInitiator()
		{
			_eventInitiator = GenericEvent.EventInitiator.MainPage;
		}

		void UpdateLives(bool animation)
		{
			// Example: cached 3, profile 5, flag true, so the label counts from 3 to 5 and the
			// button goes to "anim". If the profile drops to 2 or the flag is false, "2" is
			// written at once. The cache then takes the profile value either way, so the next
			// change is measured from it.
			if (_userInfoHolder.Profile.Lives>_livesCount && animation)
			{
				_livesAnimator.Animate(_lives, _livesCount, _userInfoHolder.Profile.Lives);
				_livesBtn.StateMachine.SendEvent(new ParamEvent<string>("anim"));
			} else
			{
				_lives.EditedLine.Text = _userInfoHolder.Profile.Lives.ToCommaSeparatedString();
			}
			_livesCount = _userInfoHolder.Profile.Lives;
		}
			
		void UpdateGems(bool animation)
		{
			if (_userInfoHolder.Profile.Gems>_gemsCount && animation)
			{
				_gemsAnimator.Animate(_gems, _gemsCount, _userInfoHolder.Profile.Gems);
				_gemsBtn.StateMachine.SendEvent(new ParamEvent<string>("anim"));
			} else
			{
				_gems.EditedLine.Text = _userInfoHolder.Profile.Gems.ToCommaSeparatedString();
			}
			_gemsCount = _userInfoHolder.Profile.Gems;
		}

		void ProfileChanged(bool gemsAnimated, bool livesAnimated)
		{
			UpdateCoins ();
			UpdateGems (gemsAnimated);
			UpdateLives (livesAnimated);
		}

		void UpdateCoins()
		{
			// Unlike gems and lives, coins animate on any rise, whatever the flags were.
			if (_userInfoHolder.Profile.Coins>_coinsCount)
			{
				_coinsAnimator.Animate(_coins, _coinsCount, _userInfoHolder.Profile.Coins);
				_coinsBtn.StateMachine.SendEvent(new ParamEvent<string>("anim"));
			} else
			{
				_coins.EditedLine.Text = _userInfoHolder.Profile.Coins.ToCommaSeparatedString();
			}
			_coinsCount = _userInfoHolder.Profile.Coins;
		}

		public void Update()
		{
			// Writes the current values directly and leaves the cached counts unchanged.
			_lives.EditedLine.Text = _userInfoHolder.Profile.Lives.ToCommaSeparatedString();
			_gems.EditedLine.Text = _userInfoHolder.Profile.Gems.ToCommaSeparatedString();
			_coins.EditedLine.Text = _userInfoHolder.Profile.Coins.ToCommaSeparatedString();
		}

		/// <summary>
		/// Each button handler plays the click sound before raising its event.
		/// </summary>
		void OnBuyCoins()
		{
            SoundsCommon.PlayButtonClick();
			ExchangeCoins();
		}

		void OnBuyGems()
		{
            SoundsCommon.PlayButtonClick();
			ExchangeDiamonds();
		}

		void OnBuyLives()
		{
            SoundsCommon.PlayButtonClick();
			ExchangeLives ();
		}

        /// <summary>
        /// The three animators are advanced before the node is updated.
        /// </summary>
        public void Update(GameTime time)
        {
            _livesAnimator.Update(time);
            _gemsAnimator.Update(time);
            _coinsAnimator.Update(time);
            _node.Update(time);
        }
        public void Draw(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);
        }
        public void SendEvent (AbstractTouchEvent e)
        {
			_node.SendEvent (e);
        }

		/// <summary>
		/// Exposes the three buttons so other code can reach the bar's controls.
		/// </summary>
		public ButtonNode GetLives()
		{
			return _livesBtn;
		}
		public ButtonNode GetCoins()
		{
			return _coinsBtn;
		}
		public ButtonNode GetGems()
		{
			return _gemsBtn;
		}
	}
}
