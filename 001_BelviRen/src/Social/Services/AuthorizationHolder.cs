/*
 * Keeps the device's authorization result and session tokens, and writes keys and tokens to the
 * "authorization" settings section so they survive restarts. SetAuthorization stores a successful
 * result, pushes its client config into the client properties and marks the holder dirty when the
 * authenticated identity changed. SetLanmezaToken marks it dirty too. AuthorizationChanged is not
 * raised at once; it is raised on the next Update call, which then clears the flag, so something
 * must call Update periodically. When the in-memory token is empty, the token getters fall back to
 * the stored values.
 */
using System;
using BelviRen.Network;
using BelviRen.Social.Settings;

namespace BelviRen.Social.Services {
    public class AuthorizationHolder : IAuthorizationHolder, ISessionHolder {
        public const string AuthorizationSettings = "authorization";
        public const string AuthorizationKey = "authorizationKey";

        private const string AuthorizationTypeKey = "authorizationTypeKey";
        private const string SessionKey = "sessionKey";

        private const string LanmezaSessionTokenKey = "LanmezaSessionToken";

        public const string AuthorizationTypeSA = "SA";
        public const string AuthorizatioTypeFacebook = "facebook";

        private readonly IClientProperties _clientProperties;

        private readonly ISettingsSection _settings;
        private DeviceAuthorizationResult _authorization;

        private string _session;
        private string _lanmezaSession;

        private bool _dirty;

        public AuthorizationHolder(ISettingsManager settingsManager, IClientProperties clientProperties)
        {
            _clientProperties = clientProperties;
            _settings = settingsManager.GetMainSection(AuthorizationSettings);
        }

        public string GetAuthorizationKey()
        {
            if (_settings.KeyExists(AuthorizationKey))
            {
                var authorizationKey = _settings.Get(AuthorizationKey);
                // An empty stored key is reported as null, so callers need only a null check.
                return !string.IsNullOrEmpty(authorizationKey) ? authorizationKey : null;
            }
            return null;
        }

        public void RemoveAuthorizationKey()
        {
            if (_settings.KeyExists(AuthorizationKey))
            {
                _settings.DeleteKey(AuthorizationKey);
            }
        }

        public void SetAuthorization(DeviceAuthorizationResult authorization)
        {
            // A failed result is rejected before anything is stored, so the earlier state stays
            // intact.
            if (!authorization.Success) throw new Exception("Trying to set unsuccessfull authorization");
			// The flag is set when there was no prior authorization, when either side lacks Info,
			// when the type changed or when AuthId differs. Re-authorizing with the same type and
			// AuthId sets it to false, which drops any change that Update has not yet reported.
			_dirty = _authorization == null || _authorization.Info == null || authorization.Info == null ||
			         _authorization.AuthorizationType != authorization.AuthorizationType ||
			         _authorization.Info.AuthId != authorization.Info.AuthId;
            

            _settings.Set(AuthorizationKey, authorization.AuthorizationKey);
            _settings.Set(SessionKey, authorization.Session);
            _settings.Set(AuthorizationTypeKey, authorization.AuthorizationType);

            _session = authorization.Session;
            _authorization = authorization;

            // Client properties are refreshed on every successful call, whether or not the
            // identity changed.
            _clientProperties.UpdateProperties(_authorization.ClientConfigProperties);
        }

        private void OnAuthorizationChanged()
        {
            if (AuthorizationChanged != null) AuthorizationChanged.Invoke();
        }

        public bool IsStandAlone
        {
            get
            {
                // Before any SetAuthorization in this run, the type saved by an earlier run
                // decides; after one, the in-memory result decides.
                var settingsKey = _authorization == null
                    ? (_settings.KeyExists(AuthorizationTypeKey) ? _settings.Get(AuthorizationTypeKey) : null)
                    : _authorization.AuthorizationType;

                // A missing or empty type counts as standalone, so a device with no stored
                // authorization is treated as "SA".
                return string.IsNullOrEmpty(settingsKey) || settingsKey == AuthorizationTypeSA;
            }
        }

        public bool IsFirstLogin
        {
            // Reads Info with a null check, like AuthId.
            get { return _authorization != null && _authorization.Info != null && _authorization.Info.FirstAuth.GetValueOrDefault(); }
        }

        public string AuthId
        {
            get
            {
                // A null AuthId inside Info gives "0" through GetValueOrDefault. Only a missing
                // authorization or a missing Info gives null.
                return _authorization != null ? (_authorization.Info != null ? _authorization.Info.AuthId.GetValueOrDefault().ToString() : null) : null;
            }
        }

        public string SessionToken
        {
            get
            {
                // The stored token is read only while the cached one is null or empty, and an
                // empty stored value becomes null.
                if (string.IsNullOrEmpty(_session) && _settings.KeyExists(SessionKey))
                {
                    var savedSessionToken = _settings.Get(SessionKey);
                    _session = !string.IsNullOrEmpty(savedSessionToken) ? savedSessionToken : null;
                }
                return _session;
            }
        }

        public string LanmezaSessionToken
        {
            get
            {
                if(string.IsNullOrEmpty(_lanmezaSession) && _settings.KeyExists(LanmezaSessionTokenKey))
                {
                    var savedToken = _settings.Get(LanmezaSessionTokenKey);
                    _lanmezaSession = string.IsNullOrEmpty(savedToken) ? null : savedToken;
                }
                return _lanmezaSession;
            }
        }

        public void SetLanmezaToken(string token)
        {
            _lanmezaSession = token;
            _settings.Set(LanmezaSessionTokenKey, token);
            // The token change is reported through AuthorizationChanged on the next Update.
            _dirty = true;
        }

        public event Action AuthorizationChanged;
        public event Action SessionChanged;

        public void Update() {
			// Raising the event and then clearing the flag gives one event per batch of changes
			// between Update calls.
			if (_dirty) { 
				OnAuthorizationChanged();
				_dirty = false;
            }
        }
    }
}
