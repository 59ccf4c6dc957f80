/*
 * Runs the settings popup: it binds the popup's sliders, check boxes and buttons to app settings,
 * the vibration manager, the social connector and analytics. Dependencies come in two steps: the
 * constructor takes the services, and the public Create overload supplies the connector, mail
 * sender, message texts and vibration manager before handing off to the inherited Create.
 * InitializeControls wires the handlers once the node exists, and DeinitializeControls removes
 * most of them. While a sharing sub-screen is open, it is kept in _panel, and update, draw and
 * touch handling are routed through it. PrepareToShow switches the popup between its social and
 * non-social layouts, and it runs again after logout and sharing.
 */
using System;
using System.Threading.Tasks;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using Event = Pulse.Events.Event;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using GenericEvent = BelviRen.Common.Social.Analytics.Events.GenericEvent;

namespace BelviRen.Settings
{
    public class SettingsScreen : Screen
    {
        private readonly IAppSettings _appSettings;
        /// <summary>
        /// Unlike the readonly services, this is left unset by the constructor and is only filled
        /// by the public Create overload, as are _emailSender, _messageConfig and _vibrateManager.
        /// </summary>
        private ISocialConnector _socialConnector;
        private readonly IOperationExecutor _operationExecutor;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IApplicationInfo _applicationInfo;
        private IEmailSender _emailSender;
        private IDeviceInfoProvider _deviceInfoProvider;

        private ButtonNode _rateBtn;
        private ButtonNode _shareBtn;
        private CheckBoxNode _notificationsChb;
        private ProgressListener _progressMusic;
        private ProgressListener _progressEffect;
        private ButtonNode _policyButton;
        private ButtonNode _logOutBtn;
        private ButtonNode _supportBtn;
        private CheckBoxNode _vibrationCheckBox;
        private CheckBoxNode _musicCheckBox;
        private CheckBoxNode _effectCheckBox;
        private Node _settingsStates;
        private BitmapTextNode _version;
        private BitmapTextNode _userId;
        /// <summary>
        /// Child screen opened by the share flow through ShowPanel; while it is non-null it
        /// receives updates and touches and is drawn over this screen.
        /// </summary>
        private Screen _panel;
        private MessageConfig _messageConfig;
        private readonly IAnalyticsService _analyticsService;
        private readonly ISessionHolder _sessionHolder;
        private IVibrateManager _vibrateManager;
        private readonly ISilentCrashTracker _silentCrashTracker;
        private readonly IGenericEventsFactory _eventsFactory;
        private readonly IUIExceptionHandlerFacade _uiExceptionHandlerFacade;
        /// <summary>
        /// Set by SetInitiator and sent with the closing analytics event; FireClose also maps it to
        /// the top panel's next initiator.
        /// </summary>
        private GenericEvent.EventInitiator _settingsInitiator;

        public SettingsScreen(
             IAppSettings appSettings,
             IApplicationInfo applicationInfo,
             IUserInfoHolder userInfoHolder,
             IOperationExecutor operationExecutor,

            IDeviceInfoProvider deviceInfoProvider,
            IAnalyticsService analyticsService,
            ISessionHolder sessionHolder,
            ISilentCrashTracker silentCrashTracker,
            IGenericEventsFactory eventsFactory,
            IUIExceptionHandlerFacade uiExceptionHandlerFacade )
        {
            _appSettings = appSettings;
            _applicationInfo = applicationInfo;
            _operationExecutor = operationExecutor;
            _userInfoHolder = userInfoHolder;
            _deviceInfoProvider = deviceInfoProvider;
            _analyticsService = analyticsService;
            _sessionHolder = sessionHolder;
            _silentCrashTracker = silentCrashTracker;
            _eventsFactory = eventsFactory;
            _uiExceptionHandlerFacade = uiExceptionHandlerFacade;
        }

        protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateSettingsPopupNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroySettingsPopupNode(node);
        }

        public void Create(
          MenuNodesFactory nodesFactory,
            TopPanel topPanel,
          ISocialConnector socialConnector,
          IEmailSender emailSender,
          MessageConfig messageConfig,
          IVibrateManager vibrateManager)
        {
            // These four assignments come before the two-argument Create so that handlers and
            // UpdateVibrationState, which read these fields, do not find them unset.
            _socialConnector = socialConnector;
            _emailSender = emailSender;
            _messageConfig = messageConfig;
            _vibrateManager = vibrateManager;

            Create(nodesFactory, topPanel);
        }

        protected override void InitializeControls(Node node)
        {
            // Every looked-up node except the support button is dereferenced right away, so the
            // popup layout must contain each of these ids.
            base.InitializeControls(node);
            _rateBtn = node.FindById<ButtonNode>("rateBtn");
            _shareBtn = node.FindById<ButtonNode>("shareBtn");
            _logOutBtn = node.FindById<ButtonNode>("loguot");
            _supportBtn = node.FindById<ButtonNode>("supportBtn");
            _vibrationCheckBox = node.FindById<CheckBoxNode>("vibrBtn");
            _notificationsChb = node.FindById<CheckBoxNode>("week_checkbox");

            // Each slider is paired with the bounds of its holder node, computed by GetBounds.
            _progressMusic = new ProgressListener(node.FindById<ProgressBarNode>("progress_music"),
                GetBounds(node.FindById<Node>("holderMus")));
            _progressEffect = new ProgressListener(node.FindById<ProgressBarNode>("progress_sound"),
                GetBounds(node.FindById<Node>("holderSound")));
            _musicCheckBox = node.FindById<CheckBoxNode>("musick_btn");
            _effectCheckBox = node.FindById<CheckBoxNode>("sound_btn");
            _progressMusic.ProgressEnd += TrackMusicValueEnd;
            _progressMusic.ProgressError += TrackMusicValueError;
            _progressEffect.ProgressEnd += TrackEffectValueEnd;
            _progressEffect.ProgressError += TrackEffectValueError;
            _progressMusic.ProgressNode.ValueChange += MusicValueChange;
            _progressEffect.ProgressNode.ValueChange += EffectsValueChange;
            _musicCheckBox.Clicked += MusicButtonClicked;
            _effectCheckBox.Clicked += EffectButtonClicked;

            _rateBtn.Clicked += RateBtnClicked;
            _shareBtn.Clicked += ShareBtnClicked;
            _logOutBtn.Clicked += LogOutBtnClicked;
            // The support button is optional in the layout, so it is subscribed only when found;
            // DeinitializeControls uses the same check.
            if (_supportBtn != null) _supportBtn.Clicked += SupportBtnClicked;
            _vibrationCheckBox.Clicked += VibrationButtonClicked;
            _notificationsChb.Clicked += NotificationsChbClicked;

            _policyButton = node.FindById<ButtonNode>("termsBtn");
            _policyButton.Clicked += OnPolicyClicked;

            // Seeds each slider with the stored volume between the same 0 and 1 bounds that the
            // mute toggles write.
            _progressMusic.ProgressNode.Numeric.SetValues(0, _appSettings.MusicVolume, 1);
            _progressEffect.ProgressNode.Numeric.SetValues(0, _appSettings.SoundVolume, 1);
            // Shows the saved notifications preference; the notifications click handler later
            // copies Down back into settings.
            _notificationsChb.Down = _appSettings.Notifications;

            _settingsStates = node.FindById<Node>("settings_states");
            _version = node.FindById<BitmapTextNode>("version");
            _version.EditedLine.Text = _applicationInfo.AppVersion;

            _userId = node.FindById<BitmapTextNode>("userId");
            var user = _userInfoHolder.GetUserInfo();
            // With no user or an empty id, the label keeps whatever text the layout gave it.
            if (user != null && !string.IsNullOrEmpty(user.UserId))
            {
                _userId.EditedLine.Text = user.UserId;
            }

            // Runs last so the vibration check box, found above, exists before its state machine
            // is sent an event.
            UpdateVibrationState();
        }

        public void PrepareToShow()
        {
            // Social mode selects the "settings" state and any other mode selects "settingNofb";
            // logout and share call this again because they can change the mode.
            _settingsStates.StateMachine.SendEvent(_userInfoHolder.IsSocialMode
                ? new ParamEvent<string>("settings")
                : new ParamEvent<string>("settingNofb"));

        }


        /// <summary>
        /// Recorded here and read only when the screen closes.
        /// </summary>
        public void SetInitiator(GenericEvent.EventInitiator settingsInitiator)
        {
            _settingsInitiator = settingsInitiator;
        }

        private void MusicButtonClicked()
        {
            // Acts as a mute toggle: any positive volume becomes 0 and 0 becomes 1. For example
            // 0.4 goes to 0, and pressing again gives 1, not the earlier 0.4.
            _appSettings.MusicVolume = _appSettings.MusicVolume > 0 ? 0 : 1;
            // Pushes the new volume into the slider so the bar matches the stored setting.
            _progressMusic.ProgressNode.Numeric.SetValues(0, _appSettings.MusicVolume, 1);
        }

        private void EffectButtonClicked()
        {
            // Same mute toggle as for music: a volume above 0 becomes 0, otherwise 1.
            _appSettings.SoundVolume = _appSettings.SoundVolume > 0 ? 0 : 1;
            _progressEffect.ProgressNode.Numeric.SetValues(0, _appSettings.SoundVolume, 1);
        }

        /// <summary>
        /// Handed to the share flow as the show half of a ScreenShower; it only records the screen,
        /// and the overrides below do the routing.
        /// </summary>
        private void ShowPanel(Screen panel)
        {
            _panel = panel;
        }

        protected override void FireClose()
        {
            // Logs the close with the recorded initiator before the base close runs.
            _analyticsService.TrackEvent(
                _eventsFactory.CreatePredefined(GenericEvent.EventName.SettingsAction)
                    .AddEventInitiator(_settingsInitiator)
                    .AddEventValue(GenericEvent.EventValue.Closed)
                );
            // Pause maps to PauseScreen; every other value, including one never set, maps to
            // SidePanel.
            _topPanel.SetInitiator(_settingsInitiator == GenericEvent.EventInitiator.Pause
                ? GenericEvent.EventInitiator.PauseScreen
                : GenericEvent.EventInitiator.SidePanel);
            base.FireClose();
        }

        private void ClosePanel()
        {
            // Destroys the child screen and clears the field so update, draw and touch handling
            // fall back to this screen alone.
            _panel.Destroy();
            _panel = null;
        }

        public override void Update(GameTime time)
        {
            if (_panel != null)
                _panel.Update(time);
            base.Update(time);
        }

        public override void Draw(GameTime time, Pulse.Graphics.Batching.Batcher batcher)
        {
            // The child panel is drawn after the base screen, so it appears on top.
            base.Draw(time, batcher);
            if (_panel != null)
                _panel.Draw(time, batcher);
        }

        public override void SendEvent(Pulse.Events.AbstractTouchEvent e)
        {
            // Touches go either to the panel or to this screen, never both, so the settings
            // controls ignore input while a panel is open.
            if (_panel != null)
                _panel.SendEvent(e);
            else
                base.SendEvent(e);
        }

        private async void SupportBtnClicked()
        {
            var user = _userInfoHolder.GetUserInfo();
            // Stays "standalone" when there is no user or the user id is empty.
            var userId = "standalone";
            if (user != null && !string.IsNullOrEmpty(user.UserId))
            {
                userId = user.UserId;
            }
            try
            {
                // The await lies inside the try, so a failure fetching device info is logged like
                // a mail failure instead of escaping this async void handler.
                var authInfo = await _deviceInfoProvider.GetAuthorizationDeviceInfo();
                var facebookName = user == null ? string.Empty : user.SocialId;

                // The two parts are joined with no separator; for example Os "A" and OsVersion
                // "1.0" give "A1.0".
                var deviceOSVersion = authInfo.Os + authInfo.OsVersion;

                // The template receives seven arguments in order: version, user id, social id, OS
                // string, lives, gems and coins, so its placeholders must follow that order.
                // Profile is read even when GetUserInfo returned null.
                _emailSender.SendEmail(
                    _messageConfig.SupportEmail,
                    _messageConfig.SupportSubject,
                    string.Format(
                        _messageConfig.SupportMessageTemplate,
                        _applicationInfo.AppVersion,
                        userId,
                        facebookName,
                        deviceOSVersion,
                        
                        _userInfoHolder.Profile.Lives,
                        _userInfoHolder.Profile.Gems,
                        _userInfoHolder.Profile.Coins
                    ));
                _analyticsService.TrackEvent(
                        _eventsFactory.CreatePredefined(GenericEvent.EventName.ContactSupport)
                            .AddEventValue(
                                GenericEvent.EventValue.Click
                                )
                    );
            }
            catch (Exception ex)
            {
                // Failures are logged with the exception message and reported to the crash tracker
                // but not rethrown, unlike the share and rate handlers.
                _analyticsService.TrackEvent(
                    _eventsFactory.CreatePredefined(GenericEvent.EventName.ContactSupport)
                        .AddEventValue(
                            GenericEvent.EventValue.Failed
                            ).AddAdditionalParams(ex.Message)
                    );

                _silentCrashTracker.TrackException(ex);
            }
        }

        private void VibrationButtonClicked()
        {
            // The manager holds the real state; the check box and settings are updated from it
            // afterwards, and the analytics value is read after the toggle, so it records the new
            // state.
            _vibrateManager.VibrationToggle();
            UpdateVibrationState();
            _analyticsService.TrackEvent(
                _eventsFactory.CreatePredefined(GenericEvent.EventName.VibrationToggle)
                    .AddEventValue(_vibrateManager.Vibration ? "On" : "Off"));
        }

        private void UpdateVibrationState()
        {
            // Mirrors the manager's flag into both the check box's state machine and the stored
            // setting, so the two cannot differ after this call.
            if (_vibrateManager.Vibration)
            {
                _vibrationCheckBox.StateMachine.SendEvent(new ParamEvent<string>("on"));
                _appSettings.Vibration = true;
            }
            else
            {
                _vibrationCheckBox.StateMachine.SendEvent(new ParamEvent<string>("off"));
                _appSettings.Vibration = false;
            }
        }

        private async void LogOutBtnClicked()
        {
            // Flushes cached analytics under the current session token before the connection is
            // changed.
            _analyticsService.SendOutCache(_sessionHolder.SessionToken);
            // In social mode the user is switched to a standalone connection; otherwise the same
            // button runs the normal connect. Both are wrapped so that connection loss shows the
            // connection lost popup.
            if (_userInfoHolder.IsSocialMode)
            {
                await
                    FuncEx.Make(ConnectStandaloneTask).Wrap(
                        _uiExceptionHandlerFacade.ConnectionLostPopup).Do();
            }
            else
            {
                await
                   FuncEx.Make(ConnectTask).Wrap(
                       _uiExceptionHandlerFacade.ConnectionLostPopup).Do();
            }
            
            // Refreshes the layout because the connection change may have flipped social mode.
            PrepareToShow();
            
        }


        /// <summary>
        /// Gives the slider listeners the holder node's size, placed at that node's position.
        /// </summary>
        private Rectangle GetBounds(Node boundNode)
        {
            var posBounds = boundNode.BoundingRect;
            // X and Y are taken from the node position here: the rectangle's X gets
            // Position.X and its Y gets Position.Y, while width and height stay from BoundingRect.
            posBounds.Y = (int)boundNode.TransformModel.Position.Y;
            posBounds.X = (int)boundNode.TransformModel.Position.X;
            return posBounds;
        }

        private void OnPolicyClicked()
        {
            SoundsCommon.PlayButtonClick();
            // Each click builds a new privacy popup from the screen's node factory and shows it.
            var privacyPopup = new PrivacyPopup();
            privacyPopup.Create(_menuNodesFactory);
            ShowPopup(privacyPopup);
        }

        private void MusicValueChange(float value)
        {
            // The stored volume follows every slider move, not only the final value.
            _appSettings.MusicVolume = value;

            // The mute check box reads Down at 0 or below: for example 0.3 gives Down false and 0
            // gives Down true.
            if (value > 0)
            {
                _musicCheckBox.Down = false;
            }
            else
            {
                _musicCheckBox.Down = true;
            }
        }

        /// <summary>
        /// Logs the slider's final value; float.ToString uses the current culture, so 0.5 may be
        /// sent as "0,5".
        /// </summary>
        private void TrackMusicValueEnd(float value)
        {
            _analyticsService.TrackEvent(
                _eventsFactory.CreatePredefined(GenericEvent.EventName.MusicSlider)
                    .AddEventValue(
                        GenericEvent.EventValue.Succeeded
                        ).AddAdditionalParams(value.ToString())
                );
        }

        /// <summary>
        /// Logs the error text reported by the listener against the music slider event.
        /// </summary>
        private void TrackMusicValueError(string error)
        {
            _analyticsService.TrackEvent(
                _eventsFactory.CreatePredefined(GenericEvent.EventName.MusicSlider)
                    .AddEventValue(
                        GenericEvent.EventValue.Failed
                        ).AddAdditionalParams(error)
                );
        }

        private void EffectsValueChange(float value)
        {
            // Same rule as for music: the setting takes every value, and the mute check box goes
            // down at 0 or below.
            _appSettings.SoundVolume = value;

            if (value > 0)
            {

                _effectCheckBox.Down = false;
            }
            else
            {
                _effectCheckBox.Down = true;
            }
        }

        /// <summary>
        /// Records the final sound-effect slider value; the string format depends on the current
        /// culture.
        /// </summary>
        private void TrackEffectValueEnd(float value)
        {
            _analyticsService.TrackEvent(
                _eventsFactory.CreatePredefined(GenericEvent.EventName.SoundEffectSlider)
                    .AddEventValue(
                        GenericEvent.EventValue.Succeeded
                        ).AddAdditionalParams(
                            value.ToString())
                );
        }

        /// <summary>
        /// Logs the error text reported by the listener against the sound-effect slider event.
        /// </summary>
        private void TrackEffectValueError(string error)
        {
            _analyticsService.TrackEvent(
                _eventsFactory.CreatePredefined(GenericEvent.EventName.SoundEffectSlider)
                    .AddEventValue(
                        GenericEvent.EventValue.Failed
                        ).AddAdditionalParams(error)
                );
        }

        protected override void DeinitializeControls(Node node)
        {
            // Removes the handlers added in InitializeControls; the support button again needs its
            // null check.
            base.DeinitializeControls(node);
            _rateBtn.Clicked -= RateBtnClicked;
            _shareBtn.Clicked -= ShareBtnClicked;
            _logOutBtn.Clicked -= LogOutBtnClicked;
            if (_supportBtn != null) _supportBtn.Clicked -= SupportBtnClicked;
            _vibrationCheckBox.Clicked -= VibrationButtonClicked;
            _notificationsChb.Clicked -= NotificationsChbClicked;
            _policyButton.Clicked -= OnPolicyClicked;

            _progressMusic.ProgressNode.ValueChange -= MusicValueChange;
            _progressEffect.ProgressNode.ValueChange -= EffectsValueChange;
        }

        private void NotificationsChbClicked()
        {
            SoundsCommon.PlayButtonClick();
            // Copies the check box's Down state as it stands when Clicked is raised, then logs the
            // stored value as On or Off.
            _appSettings.Notifications = _notificationsChb.Down;
            _analyticsService.TrackEvent(
                _eventsFactory.CreatePredefined(GenericEvent.EventName.Notifications)
                    .AddEventValue(_appSettings.Notifications ? "On" : "Off")
                );
        }

        private async void ShareBtnClicked()
        {
            try
            {
                SoundsCommon.PlayButtonClick();
                // Runs the share flow with the connection lost wrapper; the layout refresh and the
                // click event happen only if this await completes without throwing.
                await FuncEx.Make(ShareTask).Wrap(_uiExceptionHandlerFacade.ConnectionLostPopup).Do();
                PrepareToShow();
                _analyticsService.TrackEvent(
                    _eventsFactory.CreatePredefined(GenericEvent.EventName.Share)
                        .AddEventValue(
                            GenericEvent.EventValue.Click
                            ));
            }
            catch (Exception ex)
            {
                // Logs the failure with its message, then rethrows it out of this async void
                // handler.
                _analyticsService.TrackEvent(
                    _eventsFactory.CreatePredefined(GenericEvent.EventName.Share)
                        .AddEventValue(
                            GenericEvent.EventValue.Failed).AddAdditionalParams(ex.Message));
                throw;
            }
        }
        
        private async void RateBtnClicked()
        {
            try
            {
                SoundsCommon.PlayButtonClick();
                // The store is opened through the operation executor, and the click is logged only
                // after the operation finishes without throwing.
                await _operationExecutor.StartOperation<OpenStoreOperation>();
                _analyticsService.TrackEvent(
                    _eventsFactory.CreatePredefined(GenericEvent.EventName.RateUs)
                        .AddEventValue(
                            GenericEvent.EventValue.Click
                            ));
            }
            catch (Exception ex)
            {
                // Logs the failure with the exception message, then rethrows it as the share
                // handler does.
                _analyticsService.TrackEvent(
                    _eventsFactory.CreatePredefined(GenericEvent.EventName.RateUs)
                        .AddEventValue(
                            GenericEvent.EventValue.Failed
                            ).AddAdditionalParams(ex.Message) );
                throw;
            }
        }

        private Task ConnectStandaloneTask()
        {
            // Passed as a Task factory to FuncEx in the social-mode branch of logout; the argument
            // is always true here.
            return _socialConnector.ConnectStandalone(true);
        }

        private Task ConnectTask()
        {
            // Task factory for the non-social branch of logout.
            return _socialConnector.Connect();
        }

        private Task ShareTask()
        {
            // The ScreenShower pairs ShowPanel and ClosePanel, so the share flow can open a child
            // screen inside this popup and close it again.
            return _socialConnector.Share(_topPanel, new ScreenShower(ShowPanel, ClosePanel));
        }
    }
}
