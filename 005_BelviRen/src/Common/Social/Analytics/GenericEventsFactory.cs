/*
 * Builds analytics GenericEvent objects. CreatePredefined maps each supported event name to a
 * fixed event type, page, element and trigger. Every event starts from
 * CreateEventWithAdditionalInfo, which stamps the session token, user info, device info and
 * authorization type as the injected holders report them at that moment. CreateFromInApp and
 * CreateFromPersonalOffer call CreatePredefined first, then attach a feature id, a subfeature and
 * a free-text parameter taken from the message or offer. For offers, a nested wrapper turns the
 * offer's trigger, id, gems value, image and remaining time into event fields, and
 * GetPurchaseTrackingData reuses it. An unsupported event name or offer trigger makes the call
 * throw instead of returning an event.
 */
using System;
using System.Linq;
using System.Text;
using BelviRen.Common.InApp;
using BelviRen.Common.PersonalOffers;
using BelviRen.Downloading.Icons;
using BelviRen.Network.Api.InApp.Dto;
using BelviRen.Network.Utils;
using BelviRen.Payments;
using BelviRen.Social.Analytics;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Services;
using GenericEvent = BelviRen.Common.Social.Analytics.Events.GenericEvent;
using EventInitiator = BelviRen.Common.Social.Analytics.Events.GenericEvent.EventInitiator;

namespace BelviRen.Common.Social.Analytics
{
    /// <summary>
    /// Holds no state besides its dependencies and caches nothing between calls, so two events
    /// built at different times can carry different session or user data.
    /// </summary>
    internal class GenericEventsFactory : IGenericEventsFactory
    {
        /// <summary>
        /// The first four dependencies feed the fields common to every event; the last two are read
        /// only on the in-app and personal-offer paths.
        /// </summary>
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly ISessionHolder _sessionHolder;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IAuthorizationHolder _authorizationHolder;
        private readonly IUrlProvider _urlProvider;
        private readonly IPaymentPageHolder _paymentPageHolder;

        /// <summary>
        /// References are stored as given; a null dependency only surfaces when a method that reads
        /// it runs.
        /// </summary>
        public GenericEventsFactory(IUserInfoHolder userInfoHolder, ISessionHolder sessionHolder,
            IDeviceInfoProvider deviceInfoProvider, IAuthorizationHolder authorizationHolder, IUrlProvider urlProvider, IPaymentPageHolder paymentPageHolder)
        {
            _userInfoHolder = userInfoHolder;
            _sessionHolder = sessionHolder;
            _deviceInfoProvider = deviceInfoProvider;
            _authorizationHolder = authorizationHolder;
            _urlProvider = urlProvider;
            _paymentPageHolder = paymentPageHolder;
        }

        /// <summary>
        /// Subfeature is the gems payment page id only when the message's action string equals the
        /// description of InAppAction.OpenPaymentPage, and an empty string otherwise. The
        /// additional params carry errorMessage when it is not null, and otherwise the message's
        /// resource location after URL template substitution. An empty errorMessage is not null, so
        /// it still replaces the URL.
        /// </summary>
        public GenericEvent CreateFromInApp(GenericEvent.EventName eventName, InAppMessage inApp, string errorMessage = null)
        {
            // CreatePredefined is evaluated before any in-app field is read, so an unlisted event
            // name throws NotSupportedException first.
            return CreatePredefined(eventName)
                .AddFeatureId(inApp.Id.ToString())
                .AddSubfeature(
                    inApp.Action == InAppAction.OpenPaymentPage.GetDescription()
                        ? _paymentPageHolder.GetGemsPaymentPageId().ToString()
                        : string.Empty)
                .AddAdditionalParams(errorMessage ?? _urlProvider.SubstituteUrlTemplateForPopupResource(inApp.ResourceLocation));
        }

        /// <summary>
        /// All offer fields come from a PersonalOfferEventWrapper built for this call. Feature id
        /// is the offer id (0 when absent), subfeature is the gems amount text, and the additional
        /// params are the error message or, without one, the price/picture/timer/value summary.
        /// </summary>
        public GenericEvent CreateFromPersonalOffer(GenericEvent.EventName eventName, Offer personalOffer, string errorMessage = null)
        {
            var wrapper = new PersonalOfferEventWrapper(_urlProvider, personalOffer, errorMessage);
            // The initiator is mapped from the offer trigger; an unmapped trigger throws
            // ArgumentException here, after the predefined event has already been built.
            return CreatePredefined(eventName)
                .AddAdditionalEventInitiator(wrapper.GetAdditionalInitiator())
                .AddFeatureId(wrapper.GetOfferId().ToString())
                .AddSubfeature(wrapper.GetGemsAmount())
                .AddAdditionalParams(wrapper.GetAdditionalParams());
        }

        /// <summary>
        /// Builds no event. It packs the same offer-derived values into PurchaseTrackingData with
        /// Source fixed to PaymentSource.PersonalOffer and no error message. The timer state is
        /// taken from the clock at this call, so it can differ from the value in an earlier event
        /// for the same offer.
        /// </summary>
        public PurchaseTrackingData GetPurchaseTrackingData(Offer personalOffer)
        {
            var wrapper = new PersonalOfferEventWrapper(_urlProvider, personalOffer);
            return new PurchaseTrackingData
            {
                AdditionalInitiator = wrapper.GetAdditionalInitiator(),
                PersonalOfferId = wrapper.GetOfferId(),
                Source = PaymentSource.PersonalOffer,
                PictureUrl = wrapper.GetPictureUrl(),
                PersonalOfferTimerState = wrapper.GetTimerState()
            };
        }

        /// <summary>
        /// Each case builds the base event through CreateEventWithAdditionalInfo, then adds page,
        /// element, trigger and the given name, so the name passed in is always echoed back.
        /// Several names share one group: LoginAction and TimeToCompleteLogin both give a Login
        /// event on the Login page with the LaunchApplication trigger. An EventName value without a
        /// case here throws NotSupportedException, both from this method and from both Create*
        /// helpers.
        /// </summary>
        public GenericEvent CreatePredefined(GenericEvent.EventName eventName)
        {
            switch (eventName)
            {
                case GenericEvent.EventName.LoginAction:
                case GenericEvent.EventName.SelectUser:
                case GenericEvent.EventName.ApplicationLoadingTime:
                case GenericEvent.EventName.TimeToCompleteLogin:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.Login)
                        .AddPage(GenericEvent.Page.Login)
                        .AddElement(GenericEvent.Element.Login)
                        .AddEventTrigger(GenericEvent.EventTrigger.LaunchApplication)
                        .AddEventName(eventName);

                case GenericEvent.EventName.AdAction:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.FreeCoins)
                        .AddPage(GenericEvent.Page.MainPage)
                        .AddElement(GenericEvent.Element.FreeCoins)
                        .AddEventTrigger(GenericEvent.EventTrigger.AdDisplay)
                        .AddEventName(eventName);

                case GenericEvent.EventName.DailyPrizeAction:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.DailyPrize)
                        .AddPage(GenericEvent.Page.MainPage)
                        .AddElement(GenericEvent.Element.DailyPrize)
                        .AddEventTrigger(GenericEvent.EventTrigger.DailyPrizeDisplay)
                        .AddEventName(eventName);

                case GenericEvent.EventName.ChallengeAction:
                case GenericEvent.EventName.SkipChallenge:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.Challenge)
                        .AddPage(GenericEvent.Page.MainPage)
                        .AddElement(GenericEvent.Element.Challenge)
                        .AddEventTrigger(GenericEvent.EventTrigger.ChallengeDisplay)
                        .AddEventName(eventName);

                case GenericEvent.EventName.SpinToWinAction:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.SpinToWin)
                        .AddPage(GenericEvent.Page.MainPage)
                        .AddElement(GenericEvent.Element.SpinToWin)
                        .AddEventTrigger(GenericEvent.EventTrigger.SpinToWinDisplay)
                        .AddEventName(eventName);

                case GenericEvent.EventName.FbReward:
                case GenericEvent.EventName.FbInvitation:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.FbConnect)
                        .AddPage(GenericEvent.Page.MainPage)
                        .AddElement(GenericEvent.Element.FbConnect)
                        .AddEventTrigger(GenericEvent.EventTrigger.FbConnect)
                        .AddEventName(eventName);

                case GenericEvent.EventName.LanmezaInvitation:
                case GenericEvent.EventName.LanmezaReward:
                case GenericEvent.EventName.Invite:
                case GenericEvent.EventName.InviteFriendsScreen:
                case GenericEvent.EventName.InviteLanmezaButtonClick:
                case GenericEvent.EventName.LanmezaLoginOperationLoginTime:
                case GenericEvent.EventName.LanmezaUpdateSocialAuthorization:
                case GenericEvent.EventName.POPUP_ASK_FOR_LIFE:
                case GenericEvent.EventName.registration:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.LanmezaConnect)
                        .AddPage(GenericEvent.Page.MainPage)
                        .AddElement(GenericEvent.Element.LanmezaConnect)
                        .AddEventTrigger(GenericEvent.EventTrigger.LanmezaConnect)
                        .AddEventName(eventName);

                case GenericEvent.EventName.GasStationClick:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.GasStation)
                        .AddPage(GenericEvent.Page.Race)
                        .AddElement(GenericEvent.Element.GasStation)
                        .AddEventTrigger(GenericEvent.EventTrigger.GasStationClick)
                        .AddEventName(eventName);

                // The three Shop cases share type, page and element and differ only in trigger:
                // DisplayShop, ClickSelectCar or ShowFeatureDetails.
                case GenericEvent.EventName.ShowCar:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.Shop)
                        .AddPage(GenericEvent.Page.Shop)
                        .AddElement(GenericEvent.Element.Shop)
                        .AddEventTrigger(GenericEvent.EventTrigger.DisplayShop)
                        .AddEventName(eventName);

                case GenericEvent.EventName.SelectCar:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.Shop)
                        .AddPage(GenericEvent.Page.Shop)
                        .AddElement(GenericEvent.Element.Shop)
                        .AddEventTrigger(GenericEvent.EventTrigger.ClickSelectCar)
                        .AddEventName(eventName);

                case GenericEvent.EventName.ClickOnDetails:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.Shop)
                        .AddPage(GenericEvent.Page.Shop)
                        .AddElement(GenericEvent.Element.Shop)
                        .AddEventTrigger(GenericEvent.EventTrigger.ShowFeatureDetails)
                        .AddEventName(eventName);

                case GenericEvent.EventName.SettingsAction:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.SettingsAction)
                        .AddPage(GenericEvent.Page.Settings)
                        .AddElement(GenericEvent.Element.Settings)
                        .AddEventTrigger(GenericEvent.EventTrigger.DisplaySettingsPage)
                        .AddEventName(eventName);

                // Both sliders get the Slider event type but the generic Settings element, while
                // vibration and notifications have elements of their own.
                case GenericEvent.EventName.MusicSlider:
                case GenericEvent.EventName.SoundEffectSlider:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.Slider)
                        .AddPage(GenericEvent.Page.Settings)
                        .AddElement(GenericEvent.Element.Settings)
                        .AddEventTrigger(GenericEvent.EventTrigger.DisplaySettingsPage)
                        .AddEventName(eventName);

                case GenericEvent.EventName.VibrationToggle:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.VibrationToggle)
                        .AddPage(GenericEvent.Page.Settings)
                        .AddElement(GenericEvent.Element.VibrationToggle)
                        .AddEventTrigger(GenericEvent.EventTrigger.DisplaySettingsPage)
                        .AddEventName(eventName);

                case GenericEvent.EventName.Notifications:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.Notifications)
                        .AddPage(GenericEvent.Page.Settings)
                        .AddElement(GenericEvent.Element.Notifications)
                        .AddEventTrigger(GenericEvent.EventTrigger.DisplaySettingsPage)
                        .AddEventName(eventName);

                case GenericEvent.EventName.ContactSupport:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.Support)
                        .AddPage(GenericEvent.Page.Settings)
                        .AddElement(GenericEvent.Element.Support)
                        .AddEventTrigger(GenericEvent.EventTrigger.ClickOnSupport)
                        .AddEventName(eventName);

                case GenericEvent.EventName.RateUs:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.RateUs)
                        .AddPage(GenericEvent.Page.Settings)
                        .AddElement(GenericEvent.Element.RateUs)
                        .AddEventTrigger(GenericEvent.EventTrigger.ClickOnRateUs)
                        .AddEventName(eventName);

                case GenericEvent.EventName.Share:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.Share)
                        .AddPage(GenericEvent.Page.Settings)
                        .AddElement(GenericEvent.Element.Share)
                        .AddEventTrigger(GenericEvent.EventTrigger.ClickOnShare)
                        .AddEventName(eventName);

                case GenericEvent.EventName.PaymentPageLoadingTime:
                case GenericEvent.EventName.PaymentPageAction:
                case GenericEvent.EventName.PaymentPagePurchase:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.PaymentPage)
                        .AddPage(GenericEvent.Page.PaymentPage)
                        .AddElement(GenericEvent.Element.PaymentPage)
                        .AddEventTrigger(GenericEvent.EventTrigger.DisplayPaymentPage)
                        .AddEventName(eventName);

                // Same type, page and element as the payment page group above; only the
                // DisplayLivesPaymentPage trigger sets lives payments apart.
                case GenericEvent.EventName.LivesPaymentPageAction:
                case GenericEvent.EventName.LivesPaymentPageLoadingTime:
                case GenericEvent.EventName.LivesPaymentPagePurchase:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.PaymentPage)
                        .AddPage(GenericEvent.Page.PaymentPage)
                        .AddElement(GenericEvent.Element.PaymentPage)
                        .AddEventTrigger(GenericEvent.EventTrigger.DisplayLivesPaymentPage)
                        .AddEventName(eventName);

                case GenericEvent.EventName.CoinsLoadingTime:
                case GenericEvent.EventName.CoinsAction:
                case GenericEvent.EventName.CoinsConversion:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.ConversionPage)
                        .AddPage(GenericEvent.Page.ConversionPage)
                        .AddElement(GenericEvent.Element.ConversionPage)
                        .AddEventTrigger(GenericEvent.EventTrigger.DisplayCoins)
                        .AddEventName(eventName);

                // Mirrors the coins conversion group and differs only by the DisplayLives trigger.
                case GenericEvent.EventName.LivesLoadingTime:
                case GenericEvent.EventName.LivesAction:
                case GenericEvent.EventName.LivesConversion:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.ConversionPage)
                        .AddPage(GenericEvent.Page.ConversionPage)
                        .AddElement(GenericEvent.Element.ConversionPage)
                        .AddEventTrigger(GenericEvent.EventTrigger.DisplayLives)
                        .AddEventName(eventName);

                case GenericEvent.EventName.PersonalOfferPurchase:
                case GenericEvent.EventName.PersonalOfferAction:
                case GenericEvent.EventName.PersonalOfferDisplayingTime:
                case GenericEvent.EventName.PersonalOfferLoadingTime:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.PersonalOffer)
                        .AddPage(GenericEvent.Page.PersonalOffer)
                        .AddElement(GenericEvent.Element.PersonalOffer)
                        .AddEventTrigger(GenericEvent.EventTrigger.DisplayPersonalOffer)
                        .AddEventName(eventName);

                case GenericEvent.EventName.InAppAction:
                case GenericEvent.EventName.InAppDisplayingTime:
                case GenericEvent.EventName.InAppLoadingTime:
                    return CreateEventWithAdditionalInfo(GenericEvent.GenericEventType.InApp)
                        .AddPage(GenericEvent.Page.InApp)
                        .AddElement(GenericEvent.Element.InApp)
                        .AddEventTrigger(GenericEvent.EventTrigger.DisplayInApp)
                        .AddEventName(eventName);

                // Any event name not listed above ends up here.
                default:
                    throw new NotSupportedException("This event name is not supported.");
            }
        }

        /// <summary>
        /// Sets only the event type and the shared fields, reading session token, user info, device
        /// info and authorization type at call time. Callers must still add page, element, trigger
        /// and name.
        /// </summary>
        private GenericEvent CreateEventWithAdditionalInfo(GenericEvent.GenericEventType eventType)
        {
            return new GenericEvent(eventType)
                .AddSessionId(_sessionHolder.SessionToken)
                .AddUserInfo(_userInfoHolder)
                .AddDeviceInfo(_deviceInfoProvider.GetDeviceInfo())
                .AddNetwork(_authorizationHolder.AuthorizationType);
        }

        /// <summary>
        /// Wraps one offer and an optional error text and computes each event field from them on
        /// demand, caching nothing. Its getters expect offer.PersonalOffer, its PaymentOption and
        /// its ImageList to be set.
        /// </summary>
        private class PersonalOfferEventWrapper
        {
            private readonly Offer _personalOffer;
            private readonly string _errorMessage;
            private readonly IUrlProvider _urlProvider;

            public PersonalOfferEventWrapper(IUrlProvider urlProvider, Offer personalOffer, string errorMessage = null)
            {
                _urlProvider = urlProvider;
                _personalOffer = personalOffer;
                _errorMessage = errorMessage;
            }

            /// <summary>
            /// Maps each listed trigger to a single initiator; for example, OnOpenMainScreen
            /// becomes OnOpen. Any other trigger throws ArgumentException, which propagates out of
            /// CreateFromPersonalOffer and GetPurchaseTrackingData.
            /// </summary>
            public EventInitiator GetAdditionalInitiator()
            {
                switch (_personalOffer.Trigger)
                {
                    case TriggerType.OnOpenShopScreen:
                        return EventInitiator.OnOpenShop;

                    case TriggerType.NewCarOpenning:
                        return EventInitiator.OnCarOpening;

                    case TriggerType.OnClosePaymentPage:
                        return EventInitiator.OnClosePaymentPage;

                    case TriggerType.OnNotEnoughGems:
                        return EventInitiator.OnNotEnoughGems;

                    case TriggerType.OnNotEnoughLives:
                        return EventInitiator.OnNotEnoughLives;

                    case TriggerType.OnNotEnoughCoins:
                        return EventInitiator.OnNotEnoughCoins;

                    case TriggerType.OnOpenMainScreen:
                        return EventInitiator.OnOpen;

                    default:
                        throw new ArgumentException("The provided trigger type is not supported.");
                }
            }

            /// <summary>
            /// A null id is reported as 0, so in analytics an offer without an id looks the same as
            /// one with id 0.
            /// </summary>
            public int GetOfferId()
            {
                return _personalOffer.PersonalOffer.Id.GetValueOrDefault();
            }

            /// <summary>
            /// The end value, cast to int?, rendered as text: 500 gives "500" and null gives an
            /// empty string. This feeds both the subfeature and the last part of the product
            /// details.
            /// </summary>
            public string GetGemsAmount()
            {
                int? value = (int?) _personalOffer.PersonalOffer.PaymentOption.EndValue;
                return value != null ? value.ToString() : string.Empty;
            }

            /// <summary>
            /// Any non-null error message, even an empty one, replaces the product summary
            /// completely.
            /// </summary>
            public string GetAdditionalParams()
            {
                return _errorMessage ?? GetProductDetails();
            }

            /// <summary>
            /// Produces one line such as "Price &lt;price&gt;, Picture url: &lt;url&gt;, Timer
            /// state: 1800 seconds left, Value: 500". TotalSeconds is a double, so the seconds can
            /// carry a fraction, and they go negative once the offer has expired.
            /// </summary>
            private string GetProductDetails()
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.Append("Price " + _personalOffer.PersonalOffer.PaymentOption.Price + ", ");
                stringBuilder.Append("Picture url: " + GetPictureUrl() + ", ");
                stringBuilder.Append("Timer state: " + GetTimerState().TotalSeconds + " seconds left, ");
                stringBuilder.Append("Value: " + GetGemsAmount());
                return stringBuilder.ToString();
            }

            /// <summary>
            /// Only the first image's background is used; First throws InvalidOperationException on
            /// an empty ImageList, which aborts the whole event or the tracking data.
            /// </summary>
            public string GetPictureUrl()
            {
                return _urlProvider.SubstituteUrlTemplateForPopupResource(_personalOffer.PersonalOffer.ImageList.First().BackgroundImage);
            }

            /// <summary>
            /// Remaining time is StartTime plus DurationInSeconds minus DateTime.Now. With a start
            /// of 10:00:00, a duration of 3600 and now at 10:30:00, it gives 30 minutes; after
            /// 11:00:00 the result is negative. It is recomputed on every call.
            /// </summary>
            public TimeSpan GetTimerState()
            {
                DateTime expireTime = _personalOffer.StartTime.AddSeconds(_personalOffer.PersonalOffer.DurationInSeconds);
                return expireTime - DateTime.Now;
            }
        }
    }
}
