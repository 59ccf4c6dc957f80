/*
 * Displays a personal offer and counts down to its expiry. The offer content is used in one of two
 * ways: downloaded texture content is placed into the image placeholder of a factory-made node,
 * and any other non-null content becomes the screen node itself. Price and gem amount come from
 * the offer's payment option. A repeating timer refreshes the countdown across the six timer text
 * nodes. When the time runs out, it notifies the offers manager and closes. InitializeControls and
 * DeinitializeControls subscribe and unsubscribe the button and timer as a pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen;
using BelviRen.Common.PersonalOffers;
using BelviRen.Menu;
using BelviRen.Utils;

namespace BelviRen.Common.Lobby.PersonalOffers
{
    internal class PersonalOfferScreen : Screen
    {
        /// <summary>
        /// An empty delegate as the default lets OnBuyBtnClicked invoke it without a null check
        /// when nothing is subscribed.
        /// </summary>
        public Action BuyButtonClicked = () => { };
        protected Node _content;
        private readonly Offer _personalOffer;
        private readonly IPersonalOffersManager _personalOffersManager;
        private TextRendererNode[] _contestTimers;
        private GameTimer _timer;
        private ButtonNode _buyButton;

        public PersonalOfferScreen(Node content, Offer personalOffer, IPersonalOffersManager personalOffersManager)
        {
            _content = content;
            _personalOffer = personalOffer;
            _personalOffersManager = personalOffersManager;
        }

        /// <summary>
        /// Set on every tick and becomes zero or negative once the offer has expired.
        /// </summary>
        public TimeSpan TimeLeft { get; private set; }

        protected override void InitializeControls(Node node)
        {
            // Texture content gets the image-download state event, takes the placeholder's size
            // and is attached under it.
            if (_content is TextureRendererNode)
            {
                var trNode = (TextureRendererNode) _content;
                Node imageStates = node.FindById<Node>("image_states");
                imageStates.StateMachine.SendEvent(new ParamEvent<string>("imagedownload"));

                Node imageBase = node.FindById("imagePlaceholder");
                trNode.TextureRenderer.Size = imageBase.BoundingRect.Size;
                imageBase.AddChild(trNode);
            }

            _content.Initialize();

            // Six text nodes are found by the "timer_{0}" pattern, and SetTimerValue spreads the
            // countdown digits evenly across them.
            _contestTimers = ViewUtils.FindByPattern<TextRendererNode>(_node, "timer_{0}", 6);

            _buyButton = _node.FindById<ButtonNode>("okBtn");
            _buyButton.Clicked += OnBuyBtnClicked;

            var priceNode = _node.FindById<TextRendererNode>("price");
            var gemsNode = _node.FindById<TextRendererNode>("gems");

            // A missing price or end value is displayed as 0 instead of throwing.
            priceNode.Text = _personalOffer.PersonalOffer.PaymentOption.Price.GetValueOrDefault().ToCommaSeparatedString();
            gemsNode.Text = _personalOffer.PersonalOffer.PaymentOption.EndValue.GetValueOrDefault().ToCommaSeparatedString();

            _timer = new GameTimer(0, 1000);
            _timer.Elapsed += UpdateOfferTimer;
            _timer.Start();
            // One immediate update fills the timer before the first Elapsed callback, and it can
            // close an offer that has already expired.
            UpdateOfferTimer();
            
            base.InitializeControls(node);
        }

        protected override void DeinitializeControls(Node node)
        {
            // The timer is set to null after stopping, so a repeated deinitialization skips this
            // block.
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Elapsed -= UpdateOfferTimer;
                _timer = null;
            }

            _buyButton.Clicked -= OnBuyBtnClicked;

            base.DeinitializeControls(node);
        }

        public void DoClose()
        {
            FireClose();
        }

        private void OnBuyBtnClicked()
        {
            BuyButtonClicked();
        }

        public void Create(MenuNodesFactory menuNodesFactory)
        {
            Create(menuNodesFactory, null);
        }

        private void UpdateOfferTimer()
        {
            // Expiry equals StartTime plus DurationInSeconds, compared against local DateTime.Now.
            // For example, a start of 10:00:00 with 3600 seconds, checked at 10:59:30, leaves 30
            // seconds.
            DateTime expirationTime = _personalOffer.StartTime.AddSeconds(_personalOffer.PersonalOffer.DurationInSeconds);
            TimeSpan timeLeft = expirationTime - DateTime.Now;
            TimeLeft = timeLeft;

            if (timeLeft.TotalSeconds > 0)
            {
                SetTimerValue(timeLeft);
            }
            else
            {
                // At zero or below, the manager is told the offer expired and the screen closes.
                // With a popup attached, its OnClose also runs.
                _personalOffersManager.TriggerOfferExpired(_personalOffer);
                FireClose();
            }
        }

        private void SetTimerValue(TimeSpan time)
        {
            List<string> digits = time.GetDigits().ToList();

            // Integer division gives each node an equal share. For example, 12 digits over 6 nodes
            // gives 2 digits per node. With 13 digits, the last digit is dropped. With fewer than
            // 6 digits, every node gets an empty string.
            int numDigitsInPerTimerNode = digits.Count / _contestTimers.Length;

            for (int i = 0; i < _contestTimers.Length; i++)
            {
                string timeValue = string.Empty;
                for (int j = 0; j < numDigitsInPerTimerNode; j++)
                {
                    int digitIndex = numDigitsInPerTimerNode*i + j;
                    timeValue += digits[digitIndex];
                }

                _contestTimers[i].EditedLine.Text = timeValue;
            }
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            // With null or texture content, the factory builds the standard offer node. Otherwise
            // the supplied content node is shown as the whole screen.
            if (_content == null || _content is TextureRendererNode)
            {
                return _menuNodesFactory.CreatePersonalOfferNode();
            }
            
            return _content;
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            node.Dispose();
        }

        public override void SendEvent(AbstractTouchEvent e)
        {
            base.SendEvent(e);
            // A touch that no control accepted after base handling, such as a tap outside the
            // buttons, dismisses the offer.
            if (e is TouchEvent && !e.IsAccepted)
            {
                FireClose();
            }
        }
    }
}
