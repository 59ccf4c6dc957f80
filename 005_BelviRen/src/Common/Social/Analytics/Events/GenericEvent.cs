/*
 * Builds a generic analytics event through a chain of method calls. The constructor starts a
 * GenericEventModel marked "online", holding the event's timestamp and type name. Each Add method
 * fills one or more model fields, from an enum name or a raw string, and returns the same
 * instance. GetModel hands out that single model object, and GetEventDescriptor sends the event to
 * the generic client-events cache instead of the base class default. Add calls can come in any
 * order and any number of times: a later call for the same field overwrites the earlier value, and
 * a field that is never set keeps the model's default.
 */
using BelviRen.Network;
using BelviRen.Common.Social.Analytics.Models;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Common.Social.Analytics.Events
{
	public class GenericEvent : ClientEvent
	{
        /// <summary>
        /// The one model instance that every Add method writes to and GetModel returns; it is
        /// created in the constructor and never replaced.
        /// </summary>
        private readonly GenericEventModel _model;

        /// <summary>
        /// The GenericEventType member's name becomes the base EventType string, so renaming a
        /// member changes the value reported. The model initializer then reads EventType and
        /// EventTs back after the base constructor has set them.
        /// </summary>
        public GenericEvent(GenericEventType eventType) : base(eventType.ToString())
        {
            _model = new GenericEventModel
            {
                SessionState = "online",
                EventTs = EventTs.ToString(),
                EventType = EventType
            };
        }

		/// <summary>
		/// Page, Element, EventTrigger, EventName and the enum overload of AddEventValue all record
		/// the member's name, not its number, so Page.Shop is stored as "Shop".
		/// </summary>
		public GenericEvent AddPage(Page value)
		{
            _model.Page = value.ToString();
            return this;
		}

        public GenericEvent AddElement(Element value)
		{
            _model.Element= value.ToString();
            return this;
		}

        public GenericEvent AddEventTrigger(EventTrigger value)
		{
            _model.EventTrigger = value.ToString();
            return this;
		}

        public GenericEvent AddEventName(EventName value)
		{
            _model.EventName = value.ToString();
            return this;
		}

        public GenericEvent AddEventValue(EventValue value)
		{
            _model.EventValue = value.ToString();
            return this;
		}

        /// <summary>
        /// Raw-string overload for values outside the EventValue enum. It writes the same field as
        /// the enum overload, so whichever overload runs last wins.
        /// </summary>
        public GenericEvent AddEventValue(string value)
        {
            _model.EventValue = value;
            return this;
        }

        public GenericEvent AddAdditionalParams(string value)
        {
            _model.AdditionalParams = value;
            return this;
        }

        public GenericEvent AddFeatureId(string value)
        {
            _model.FeatureId = value;
            return this;
        }

        /// <summary>
        /// EventInitiator.None becomes null, so the field stays empty instead of holding the text
        /// "None"; every other member is stored by name. AddAdditionalEventInitiator below follows
        /// the same rule.
        /// </summary>
        public GenericEvent AddEventInitiator(EventInitiator value)
        {
            _model.EventInitiator = value == EventInitiator.None ? null : value.ToString();
            return this;
        }

        public GenericEvent AddAdditionalEventInitiator(EventInitiator value)
        {
            _model.AdditionalEventInitiator = value == EventInitiator.None ? null : value.ToString();
            return this;
        }

        public GenericEvent AddSubfeature(string value)
        {
            _model.Subfeature = value;
            return this;
        }

        public GenericEvent AddTransactionId(string value)
        {
            _model.TransactionId = value;
            return this;
        }

        public GenericEvent AddUserInfo(IUserInfoHolder userInfoHolder)
        {
            // This is an explicit cast, so if GetUserInfo returns an object that is not a
            // BasicUser it throws InvalidCastException before any field is set. The user id comes
            // from that object, while the social id is read straight from the holder.
            BasicUser userInfo = (BasicUser) userInfoHolder.GetUserInfo();
            _model.UserId = userInfo.UserId;
            _model.SocialId = userInfoHolder.SocialId;
            return this;
        }

        public GenericEvent AddSessionId(string value)
        {
            _model.SessionId = value;
            return this;
        }

        /// <summary>
        /// Copies three fields at once: Os, Device and AppVersion map to DeviceOs, DeviceType and
        /// AppVersion.
        /// </summary>
        public GenericEvent AddDeviceInfo(DeviceInfo deviceInfo)
        {
            _model.DeviceOs = deviceInfo.Os;
            _model.DeviceType = deviceInfo.Device;
            _model.AppVersion = deviceInfo.AppVersion;
            return this;
        }

        public GenericEvent AddNetwork(string value)
        {
            _model.Network = value;
            return this;
        }

        /// <summary>
        /// Returns the live model rather than a copy, so Add calls made after GetModel still change
        /// the object the caller holds.
        /// </summary>
        public override IClientEventModel GetModel()
        {
            return _model;
        }

        /// <summary>
        /// In this class the enums below are only turned into text with ToString, so their names
        /// are the recorded values. EventValue keeps case variants such as Closed, CLOSED and Close
        /// as separate members, and each produces its own string.
        /// </summary>
        public enum Element
        {
            Login = 0,
            FreeCoins,
            DailyPrize,
            Challenge,
            SpinToWin,
            FbConnect,
            GasStation,
            Shop,
            Settings,
            VibrationToggle,
            Notifications,
            Support,
            RateUs,
            Share,
            PaymentPage,
            ConversionPage,
            LanmezaConnect,
            PersonalOffer,
            InApp,
        }

        public enum EventInitiator
        {
            None = 0,
            WithJewel,
            WithoutJewel,
            SkipButton,
            FullBanner,
            SmallBanner,
            BannerCounter,
            CarUpgradeButton,
            UpgradePopup,
            SelectButton,
            DetailsButton,
            MainPage,
            Pause,
            TabClick,
            DailyPrize,
            Challenge,
            SpinToWin,
            GasStation,
            Race,
            RaceSummary,
            Shop,
            Settings,
            Popup,
            PaymentPage,
            ConversionPage,
            InApp,
            SaleButton,
            OnOpen,
            OnOpenShop,
            OnClosePaymentPage,
            OnNotEnoughGems,
            OnNotEnoughLives,
            OnNotEnoughCoins,
            OnCarOpening,
            PauseScreen,
            SidePanel,
            PayWallShareScreen,
            ShareIcon,
            MainMenu,
            Auto,
            Manual,
            ShopTabPowerUps,
            ClaimChallengeButton,
            ClaimDailyPrizeButton,
        }

        public enum EventName
        {
            LoginAction = 0,
            SelectUser,
            ApplicationLoadingTime,
            TimeToCompleteLogin,
            AdAction,
            DailyPrizeAction,
            ChallengeAction,
            SkipChallenge,
            SpinToWinAction,
            FbReward,
            FbInvitation,
            GasStationClick,
            ShowCar,
            SelectCar,
            ClickOnDetails,
            SettingsAction,
            MusicSlider,
            SoundEffectSlider,
            VibrationToggle,
            Notifications,
            ContactSupport, 
            RateUs,
            Share,
            PaymentPageLoadingTime,
            PaymentPageAction,
            PaymentPagePurchase,
            CoinsLoadingTime,
            CoinsAction,
            CoinsConversion,
            LivesLoadingTime,
            LivesAction,
            LivesConversion,
            LanmezaInvitation,
            LanmezaReward,
            PersonalOfferPurchase,
            PersonalOfferAction,
            PersonalOfferDisplayingTime,
            PersonalOfferLoadingTime,
            InAppAction,
            InAppDisplayingTime,
            InAppLoadingTime,
            LivesPaymentPageAction,
            LivesPaymentPageLoadingTime,
            LivesPaymentPagePurchase,
            Invite,
            InviteFriendsScreen,
            InviteLanmezaButtonClick,
            LanmezaLoginOperationLoginTime,
            LanmezaUpdateSocialAuthorization,
            POPUP_ASK_FOR_LIFE,
            registration,
        }

        public enum EventTrigger
        {
            LaunchApplication = 0,
            AdDisplay,
            DailyPrizeDisplay,
            ChallengeDisplay,
            SpinToWinDisplay,
            FbConnect,
            GasStationClick,
            DisplayShop,
            ClickSelectCar,
            ShowFeatureDetails,
            DisplaySettingsPage,
            ClickOnSupport,
            ClickOnRateUs,
            ClickOnShare,
            DisplayPaymentPage,
            DisplayLivesPaymentPage,
            DisplayCoins,
            DisplayLives,
            LanmezaConnect,
            DisplayPersonalOffer,
            DisplayInApp,
        }

        public enum EventValue
        {
            Failed=0,
            Succeeded,
            Closed,
            Confirmed,
            Collected,
            Displayed,
            Invited,
            Opened,
            Spin,
            Skip,
            Click,
            Started,
            Finished,
            Cancelled,
            StartPurchase,
            StartConversion,
            Completed,
            Proposed,
            Expired,
            StartLivesPurchase,
            AttemptToShow,
            CLOSED,
            Cancel,
            Close,
            CloseButtonClick,
            DifferentIds,
            ERROR,
            Error,
            Event5,
            Event6,
            Exception,
            Fail,
            Ok,
            SHOWED,
            SentInvitesCount,
            Show,
            Success,
            fail,
            success,
        }

        /// <summary>
        /// The constructor passes this type's name to the base as EventType. Its members overlap
        /// Element but also include SettingsAction and Slider, which Element does not have.
        /// </summary>
        public enum GenericEventType
        {
            Login = 0,
            FreeCoins,
            DailyPrize,
            Challenge,
            SpinToWin,
            FbConnect,
            GasStation,
            Shop,
            SettingsAction,
            Slider,
            VibrationToggle,
            Notifications,
            Support,
            RateUs,
            Share,
            PaymentPage,
            ConversionPage,
            LanmezaConnect,
            PersonalOffer,
            InApp,
        }

		public enum Page
		{
		    Login=0,
            MainPage,
			Race,
			Shop,
			Settings,
			PaymentPage,
			ConversionPage,
            PersonalOffer,
            InApp,
		}

        /// <summary>
        /// Overrides the base default of ClientEventsCache, so generic events use their own
        /// descriptor.
        /// </summary>
        public override EventDescriptor GetEventDescriptor()
        {
            return EventDescriptor.GenericClientEventsCache;
        }
    }
}
