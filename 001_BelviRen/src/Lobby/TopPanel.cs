/*
 * Top bar showing the player's lives, gems and coins, with buttons that raise exchange events.
 * Create builds the node, finds the buttons and texts, caches the current profile counts and
 * subscribes to profile changes. On a change, each counter that went up is animated from the
 * cached value to the new one, and the button's state machine gets "anim" and later "up" when the
 * animator finishes. Any other change is written straight into the text. Update(GameTime) must be
 * called each frame so the animators and node advance.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    public class TopPanel
    {
        public event Action ExchangeLives = () => { };
        public event Action ExchangeDiamonds = () => { };
        public event Action ExchangeCoins = () => { };

        readonly TextAnimator _livesAnimator = new TextAnimator();
        readonly TextAnimator _gemsAnimator = new TextAnimator();
        readonly TextAnimator _coinsAnimator = new TextAnimator();

        Node _node;

        TextRendererNode _lives;
        TextRendererNode _gems;
        TextRendererNode _coins;

        readonly IUserInfoHolder _userInfoHolder;

        /// <summary>
        /// Last counts shown; each Update method compares the profile against these to decide
        /// whether to animate.
        /// </summary>
        int _coinsCount;
        int _gemsCount;
        int _livesCount;

        ButtonNode _livesBtn;
        ButtonNode _coinsBtn;
        ButtonNode _gemsBtn;

        public TopPanel (MenuNodesFactory menuNodesFactory, IUserInfoHolder userInfoHolder)
        {
            _userInfoHolder = userInfoHolder;
            Create (menuNodesFactory);
        }

        void Create (MenuNodesFactory menuNodesFactory)
        {
            _node = menuNodesFactory.CreateTopBarNode();
            _livesBtn = _node.FindById<ButtonNode>("livesBtn");
            _livesBtn.Clicked += OnBuyLives;

            _gemsBtn = _node.FindById<ButtonNode>("diamondsBtn");
            _gemsBtn.Clicked += OnBuyGems;

            _coinsBtn = _node.FindById<ButtonNode>("coinsBtn");
            _coinsBtn.Clicked += OnBuyCoins;

            _lives = _node.FindById<TextRendererNode>("lives");
            _gems = _node.FindById<TextRendererNode>("diamonds");
            _coins = _node.FindById<TextRendererNode>("coins");
            _userInfoHolder.ProfileChanged += (rewarded) => ProfileChanged(rewarded);

            _coinsCount = _userInfoHolder.Profile.Coins;
            _livesCount = _userInfoHolder.Profile.Lives;
            _gemsCount = _userInfoHolder.Profile.Gems;

            // When a count animation ends, the matching button gets "up" to leave the state
            // entered by "anim".
            _coinsAnimator.Done += () => _coinsBtn.StateMachine.SendEvent(new ParamEvent<string>("up"));
            _gemsAnimator.Done += () => _gemsBtn.StateMachine.SendEvent(new ParamEvent<string>("up"));
            _livesAnimator.Done += () => _livesBtn.StateMachine.SendEvent(new ParamEvent<string>("up"));

            Update();
        }

        void UpdateLives()
        {
            // Animation runs only on an increase. For example, with 3 cached and 5 in the profile
            // it counts 3 to 5; dropping to 2 just writes 2.
            if (_userInfoHolder.Profile.Lives > _livesCount)
            {
                _livesAnimator.Animate(_lives, _livesCount, _userInfoHolder.Profile.Lives);
                _livesBtn.StateMachine.SendEvent(new ParamEvent<string>("anim"));
            }
            else
                _lives.EditedLine.Text = _userInfoHolder.Profile.Lives.ToCommaSeparatedString();

            // The cache is refreshed on both branches, so the next comparison starts from the
            // value now shown.
            _livesCount = _userInfoHolder.Profile.Lives;
        }

        void UpdateGems(bool animation)
        {
            // Unlike coins and lives, gems animate only when the change event asks for it;
            // otherwise even an increase is written at once.
            if (_userInfoHolder.Profile.Gems > _gemsCount && animation)
            {
                _gemsAnimator.Animate(_gems, _gemsCount, _userInfoHolder.Profile.Gems);
                _gemsBtn.StateMachine.SendEvent(new ParamEvent<string>("anim"));
            }
            else
                _gems.EditedLine.Text = _userInfoHolder.Profile.Gems.ToCommaSeparatedString();

            _gemsCount = _userInfoHolder.Profile.Gems;
        }

        void ProfileChanged(bool animated)
        {
            UpdateCoins();
            UpdateGems(animated);
            UpdateLives ();
        }

        void UpdateCoins()
        {
            if (_userInfoHolder.Profile.Coins > _coinsCount)
            {
                _coinsAnimator.Animate(_coins, _coinsCount, _userInfoHolder.Profile.Coins);
                _coinsBtn.StateMachine.SendEvent(new ParamEvent<string>("anim"));
            }
            else
                _coins.EditedLine.Text = _userInfoHolder.Profile.Coins.ToCommaSeparatedString();

            // Example: with 100 cached and 250 in the profile, the animator counts from 100 to 250
            // and the cache becomes 250.
            _coinsCount = _userInfoHolder.Profile.Coins;
        }

        /// <summary>
        /// Writes all three counts at once with no animation and leaves the cached counts
        /// unchanged.
        /// </summary>
        public void Update ()
        {
            _lives.EditedLine.Text = _userInfoHolder.Profile.Lives.ToCommaSeparatedString ();
            _gems.EditedLine.Text = _userInfoHolder.Profile.Gems.ToCommaSeparatedString ();
            _coins.EditedLine.Text = _userInfoHolder.Profile.Coins.ToCommaSeparatedString ();
        }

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
            ExchangeLives();
        }

        public void Update(GameTime time)
        {
            // Animators advance before the node so the texts they change are current when the node
            // updates.
            _livesAnimator.Update(time);
            _gemsAnimator.Update(time);
            _coinsAnimator.Update(time);

            _node.Update(time);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);
        }

        public void SendEvent(AbstractTouchEvent e)
        {
            _node.SendEvent(e);
        }

        /// <summary>
        /// The button accessors expose the same instances the panel wired in Create.
        /// </summary>
        public ButtonNode GetLives ()
        {
            return _livesBtn;
        }

        public ButtonNode GetCoins ()
        {
            return _coinsBtn;
        }

        public ButtonNode GetGems ()
        {
            return _gemsBtn;
        }
    }
}
