/*
 * Drives the settings popup: InitializeControls looks up its buttons, checkboxes and volume bars
 * by id, seeds them from IAppSettings and wires handlers that write user changes back into those
 * settings. Each volume bar is wrapped in a ProgressListener that turns touches into a value, and
 * each bar is kept in sync with its mute checkbox in both directions. The share flow can open a
 * child panel through ShowPanel and ClosePanel; while that panel exists it is updated first, drawn
 * on top and receives every touch. PrepareToShow picks the popup's visual state from the social
 * mode and is called again after log-out and share.
 */
using System;
using BelviRen.Common;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Menu.Popups;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;

namespace BelviRen.Settings
{
	/// <summary>
	/// Settings popup screen whose node comes from the menu nodes factory's settings popup create
	/// and destroy methods.
	/// </summary>
	internal class SettingsScreen : Screen
	{
		private readonly IAppSettings _appSettings;
		private readonly ISocialConnector _socialConnector;
		private readonly IOperationExecutor _operationExecutor;
		private readonly IUserInfoHolder _userInfoHolder;
		private readonly IApplicationInfo _applicationInfo;
		private readonly IEmailSender _emailSender;

		private IDeviceInfoProvider _deviceInfoProvider;

		private ButtonNode _rateBtn;
		private ButtonNode _shareBtn;
		private CheckBoxNode _notificationsChb;
		private ProgressListener _progressMusic;
		private ProgressListener _progressEffect;
		private ButtonNode _policyButton;
		private ButtonNode _logOutBtn;
		private ButtonNode _supportBtn;
		private CheckBoxNode _musicCheckBox;
		private CheckBoxNode _effectCheckBox;
		private Node _settingsStates;
		private BitmapTextNode _version;
		private BitmapTextNode _userId;
		/// <summary>
		/// Child screen set by the share flow; non-null means it owns input and is drawn over this
		/// screen until ClosePanel destroys it.
		/// </summary>
		private Screen _panel;
	    private MessageConfig _messageConfig;
		private readonly IClientEventsTracker _clientEventsTracker;
		private readonly ISessionHolder _sessionHolder;
		private readonly ISilentCrashTracker _silentCrashTracker;

		/// <summary>
		/// Only stores the dependencies; controls are not found until InitializeControls runs on
		/// the created node.
		/// </summary>
		internal SettingsScreen(IAppSettings appSettings, IApplicationInfo applicationInfo, IUserInfoHolder userInfoHolder, ISocialConnector socialConnector, IOperationExecutor operationExecutor, IEmailSender emailSender, IDeviceInfoProvider deviceInfoProvider, MessageConfig messageConfig, IClientEventsTracker clientEventsTracker, ISessionHolder sessionHolder, ISilentCrashTracker silentCrashTracker)
		{
			_appSettings = appSettings;
			_applicationInfo = applicationInfo;
			_socialConnector = socialConnector;
			_operationExecutor = operationExecutor;
			_userInfoHolder = userInfoHolder;
			_emailSender = emailSender;
			_deviceInfoProvider = deviceInfoProvider;
			_messageConfig = messageConfig;
			_clientEventsTracker = clientEventsTracker;
			_sessionHolder = sessionHolder;
			_silentCrashTracker = silentCrashTracker;
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateSettingsPopupNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroySettingsPopupNode(node);
		}

		public void Create(MenuNodesFactory nodesFactory, TopPanel topPanel)
		{
			base.Create(nodesFactory, topPanel);
		}

		/// <summary>
		/// Every control except the support button is assumed to exist, since only that one is
		/// null-checked before its handler is attached.
		/// </summary>
		protected override void InitializeControls(Node node)
		{
			base.InitializeControls(node);
			_rateBtn = node.FindById<ButtonNode>("rateBtn");
			_shareBtn = node.FindById<ButtonNode>("shareBtn");
            _logOutBtn = node.FindById<ButtonNode>("loguot");
            _supportBtn = node.FindById<ButtonNode>("supportBtn");
			_notificationsChb = node.FindById<CheckBoxNode>("week_checkbox");
			// Each bar's touch area comes from a separate holder node, so touches can be caught
			// over a wider region than the bar itself.
			_progressMusic = new ProgressListener(node.FindById<ProgressBarNode>("progress_music"), GetBounds(node.FindById<Node>("holderMus")));
			_progressEffect = new ProgressListener(node.FindById<ProgressBarNode>("progress_sound"),GetBounds(node.FindById<Node>("holderSound")));
			_musicCheckBox = node.FindById<CheckBoxNode>("musick_btn");
			_effectCheckBox = node.FindById<CheckBoxNode>("sound_btn");

			_progressMusic.ProgressNode.ValueChange += MusicValueChange;
			_progressEffect.ProgressNode.ValueChange += EffectsValueChange;
			_musicCheckBox.Clicked += MusicButtonClicked;
			_effectCheckBox.Clicked += EffectButtonClicked;
			_rateBtn.Clicked += RateBtnClicked;
			_shareBtn.Clicked += ShareBtnClicked;
			_logOutBtn.Clicked += LogOutBtnClicked;
            if (_supportBtn != null)
            {
                _supportBtn.Clicked += SupportBtnClicked;
            }
			_notificationsChb.Clicked += NotificationsChbClicked;
			_policyButton = node.FindById<ButtonNode>("termsBtn");
			_policyButton.Clicked += OnPolicyClicked;

			// Seeds each bar with the stored volume, with 0 and 1 as its bounds.
			_progressMusic.ProgressNode.Numeric.SetValues(0, _appSettings.MusicVolume, 1);
			_progressEffect.ProgressNode.Numeric.SetValues(0, _appSettings.SoundVolume, 1);
			_settingsStates = node.FindById<Node>("settings_states");
			_version = node.FindById<BitmapTextNode>("version");
			_version.EditedLine.Text = _applicationInfo.AppVersion;
			_userId = node.FindById<BitmapTextNode>("userId");
			var userInfo = _userInfoHolder.GetUserInfo();
			// Leaves the node's existing text when there is no user or the user id is empty.
			if (userInfo != null && !string.IsNullOrEmpty(userInfo.UserId))
				_userId.EditedLine.Text = userInfo.UserId;
		}

		/// <summary>
		/// Sends "settings" in social mode and "settingNofb" otherwise; the mode can change after
		/// log-out or share, so those handlers call this again.
		/// </summary>
		public void PrepareToShow()
		{
			_settingsStates.StateMachine.SendEvent(_userInfoHolder.IsSocialMode ? new ParamEvent<string>("settings") : new ParamEvent<string>("settingNofb"));
		}

		private void MusicButtonClicked()
		{
			// Any positive volume mutes to 0 and 0 restores full volume 1, so a level such as 0.4
			// becomes 0 and then 1 rather than 0.4 again.
			_appSettings.MusicVolume = _appSettings.MusicVolume > 0 ? 0 : 1;
			_progressMusic.ProgressNode.Numeric.SetValues(0, _appSettings.MusicVolume, 1);
		}

		private void EffectButtonClicked()
		{
			_appSettings.SoundVolume = _appSettings.SoundVolume > 0 ? 0 : 1;
			_progressEffect.ProgressNode.Numeric.SetValues(0, _appSettings.SoundVolume, 1);
		}

		private void ShowPanel(Screen panel)
		{
			_panel = panel;
		}

		private void ClosePanel()
		{
			_panel.Destroy();
			_panel = null;
		}
		
		public override void Update(GameTime time)
		{
			if (_panel != null)
				_panel.Update(time);

			// The panel is updated before the screen's own base update.
			base.Update(time);
		}

		public override void Draw(GameTime time, Batcher batcher)
		{
			// Base is drawn first so the panel appears on top.
			base.Draw(time, batcher);

			if (_panel != null)
				_panel.Draw(time, batcher);
		}

		public override void SendEvent(AbstractTouchEvent e)
		{
			// Touches go only to the panel while one is open, which blocks every settings control
			// underneath.
			if (_panel != null)
				_panel.SendEvent(e);
			else
				base.SendEvent(e);
		}

		/// <summary>
		/// Builds a support email whose template gets, in order: app version, user id (or
		/// "standalone" when there is none), social id (empty when there is no user), OS, lives,
		/// gems and coins; a failure inside the try, including from the device-info lookup or the
		/// profile reads, goes to the silent crash tracker.
		/// </summary>
		private async void SupportBtnClicked()
		{
		    var user = _userInfoHolder.GetUserInfo();

		    var socialType = "standalone";
		    if (user != null && !string.IsNullOrEmpty(user.UserId))
		    {
		        socialType = user.UserId;
		    }

		    try
		    {
                var deviceInfo = await _deviceInfoProvider.GetDeviceInfo();
		        // OS name and version are joined with no separator.
		        var os = deviceInfo.Os + deviceInfo.OsVersion;
		        var socialId = user == null ? "" : user.SocialId;
		        _emailSender.SendEmail(_messageConfig.SupportEmail, _messageConfig.SupportSubject, string.Format(_messageConfig.SupportMessageTemplate, _applicationInfo.AppVersion, socialType, socialId, os, _userInfoHolder.Profile.Lives, _userInfoHolder.Profile.Gems, _userInfoHolder.Profile.Coins));
		    }
		    catch (Exception e)
		    {
		        _silentCrashTracker.TrackException(e);
		    }
		}

		/// <summary>
		/// Cached client events are sent with the current session token before the connection
		/// changes; in social mode this switches to standalone, otherwise it connects, so the
		/// button also serves as a log-in.
		/// </summary>
		private async void LogOutBtnClicked()
		{
			_clientEventsTracker.SendOutCache(_sessionHolder.SessionToken);
			if (_userInfoHolder.IsSocialMode)
			{
				await _socialConnector.ConnectStandalone();
			}
			else
			{
				await _socialConnector.Connect();
			}
			
			PrepareToShow();
		}

		/// <summary>
		/// Keeps the node's bounding-rect size but replaces its position with the node's transform
		/// position truncated to int.
		/// </summary>
		private Rectangle GetBounds(Node boundNode)
	    {
	        var bounds = boundNode.BoundingRect;
	        bounds.Y = (int)boundNode.TransformModel.Position.Y;
	        bounds.X = (int)boundNode.TransformModel.Position.X;
            return bounds;
	    }
		
		private void OnPolicyClicked()
		{
			SoundsCommon.PlayButtonClick();
			var popup = new PrivacyPopup();
			popup.Create(_menuNodesFactory);
			ShowPopup(popup);
		}
		
		/// <summary>
		/// A dragged value of 0 shows the mute checkbox as down; any positive value shows it up.
		/// </summary>
		private void MusicValueChange(float value)
		{
			_appSettings.MusicVolume = value;
			if (value > 0)
				_musicCheckBox.Down = false;
			else
				_musicCheckBox.Down = true;
		}

		private void EffectsValueChange(float value)
		{
			_appSettings.SoundVolume = value;
			if (value > 0)
				_effectCheckBox.Down = false;
			else
				_effectCheckBox.Down = true;
		}

		/// <summary>
		/// Detaches the handlers that were attached in InitializeControls.
		/// </summary>
		protected override void DeinitializeControls(Node node)
		{
			base.DeinitializeControls(node);

			_rateBtn.Clicked -= RateBtnClicked;
			_shareBtn.Clicked -= ShareBtnClicked;
			_logOutBtn.Clicked -= LogOutBtnClicked;
            if (_supportBtn != null)
            {
                _supportBtn.Clicked -= SupportBtnClicked;
            }
			_notificationsChb.Clicked -= NotificationsChbClicked;
			_policyButton.Clicked -= OnPolicyClicked;

			_progressMusic.ProgressNode.ValueChange -= MusicValueChange;
			_progressEffect.ProgressNode.ValueChange -= EffectsValueChange;
		}

		private void NotificationsChbClicked()
		{
			SoundsCommon.PlayButtonClick();
			// Reads Down after the click, so the stored flag follows the checkbox's new state.
			_appSettings.Notifications = _notificationsChb.Down;
		}

		private async void ShareBtnClicked()
		{
			SoundsCommon.PlayButtonClick();
			// The ScreenShower hands ShowPanel and ClosePanel to the connector so it can host its
			// panel inside this screen.
			await _socialConnector.Share(_topPanel, new ScreenShower(ShowPanel, ClosePanel));
			PrepareToShow();
		}

		private async void RateBtnClicked()
		{
			SoundsCommon.PlayButtonClick();
			await _operationExecutor.StartOperation<RateUsOperation>();
		}
	}

    /// <summary>
    /// Makes a progress bar touchable and maps the touch's horizontal position to a value between 0
    /// and 1.
    /// </summary>
    internal class ProgressListener : IDisposable
    {
        public ProgressBarNode ProgressNode { get; private set; }

        private readonly int _width;

        internal ProgressListener(ProgressBarNode progress, Rectangle boundingRect)
        {
            ProgressNode = progress;
            ProgressNode.IsTouchable = true;
            ProgressNode.TouchableArea = boundingRect;
            // Width is read once here; a later resize of the bar is not picked up.
            _width = ProgressNode.BoundingRect.Width;
            ProgressNode.TouchEvent += OnTouchEvent;

            ProgressNode.AddOwnerhip(this);
        }

        private void OnTouchEvent(Node node, AbstractTouchEvent touch)
        {
            if (touch is CancelTouchEvent || 
                touch is UpEvent ||
                touch is MoveEvent || 
                touch is TouchEvent)
            {
                // Example: bar at world X 100 with width 200; a touch at X 150 gives 50/200 =
                // 0.25, and a touch at X 350 gives 1.25, clamped to 1.
                var pos = GetTouchPosition(touch) - node.TransformModel.WorldPosition.X;
                ProgressNode.Numeric.Value = MathHelper.Clamp(((float)pos) / _width, 0, 1);                
            } 
        }

        /// <summary>
        /// Moves use MoveTouch and ups use UpTouch; every other event, including TouchEvent and
        /// CancelTouchEvent, falls back to Touch.
        /// </summary>
        private static int GetTouchPosition(AbstractTouchEvent touchEvent)
        {
            var moveEvent = touchEvent as MoveEvent;
            if (moveEvent != null)
            {
                return moveEvent.MoveTouch.Location.X;
            }

            var upEvent = touchEvent as UpEvent;
            if (upEvent != null)
            {
                return upEvent.UpTouch.Location.X;
            }

            return touchEvent.Touch.Location.X;
        }

        /// <summary>
        /// Removes the touch handler attached in the constructor.
        /// </summary>
        public void Dispose()
        {
            ProgressNode.TouchEvent -= OnTouchEvent;
        }
    }
}
