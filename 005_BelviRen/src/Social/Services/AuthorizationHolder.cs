/*
 * Stores the authorization key, session, authorization type and Lanmeza token in settings, and
 * keeps the latest authorization result and tokens in memory. SetAuthorization validates the
 * result, writes it to settings, updates the client properties and cleans the launch options. It
 * marks the state dirty only when the user identity differs from the cached one, while
 * SetLanmezaToken always marks it dirty. Token getters fill their caches lazily from settings.
 */
using BelviRen.Network;
using BelviRen.Social.Analytics;
using BelviRen.Social.Settings;

namespace BelviRen.Social.Services
{

/// <summary>
/// Keeps authorization, session and Lanmeza tokens in the "authorization" settings section and caches
/// them in memory; change notifications are deferred until Update.
/// </summary>
public class AuthorizationHolder: IAuthorizationHolder, ISessionHolder
{
	private readonly ILaunchOptionsStore _launchOptionsStore;
	private readonly IClientProperties _clientProperties;

	public AuthorizationHolder(ISettingsManager settingsManager, 
		ILaunchOptionsStore launchOptionsStore,
		IClientProperties clientProperties)
	{
		_clientProperties = clientProperties;
		_launchOptionsStore = launchOptionsStore;
		_settings = settingsManager.GetMainSection(AuthorizationSettings);
	}

    public const string AuthorizationSettings = "authorization";
	public const string AuthorizationKey = "authorizationKey";
	private const string AuthorizationTypeKey = "authorizationTypeKey";
	private const string SessionKey = "sessionKey";
    private const string LanmezaSessionTokenKey = "LanmezaSessionToken";

	public const string AuthorizationTypeSA = "SA";
	public const string AuthorizatioTypeFacebook = "facebook";

	private readonly ISettingsSection _settings;

	private DeviceAuthorizationResult _authorization;
	private string _session;
    private string _lanmezaSession;
	private bool _dirty;

	public string GetAuthorizationKey()
	{
		if(_settings.KeyExists(AuthorizationKey))
		{
			var authorizationKey = _settings.Get(AuthorizationKey);
			// A stored empty string counts as no key.
			return string.IsNullOrEmpty(authorizationKey) ? null : authorizationKey;
		}
		return null;
	}

	public void RemoveAuthorizationKey()
	{
		if(_settings.KeyExists(AuthorizationKey))
		{
			_settings.DeleteKey(AuthorizationKey);
		}
	}
	
	public void SetAuthorization(DeviceAuthorizationResult authorization)
	{
		// This check runs before any state changes, so a failed result leaves settings and caches
		// as they were.
		if(!authorization.Success)
		{
			throw new System.Exception("Trying to set unsuccessfull authorization");
		}
	    
	    // The flag stays false only when the old and new results both have Info and share both the
	    // type and the AuthId; the first call, with nothing cached, always marks dirty. The flag
	    // is assigned rather than combined, so a same-identity call made before Update also clears
	    // a pending change.
	    _dirty = !(_authorization != null && _authorization.Info != null && authorization.Info != null &&
	               _authorization.AuthorizationType == authorization.AuthorizationType &&
	               _authorization.Info.AuthId == authorization.Info.AuthId);

		_settings.Set(AuthorizationKey, authorization.AuthorizationKey);
		_settings.Set(SessionKey, authorization.Session);
		_settings.Set(AuthorizationTypeKey, authorization.AuthorizationType);

		_session = authorization.Session;
		_authorization = authorization;

		_clientProperties.UpdateProperties(authorization.ClientConfigProperties);

		// Launch options are cleaned only after a successful authorization has been stored.
		_launchOptionsStore.Clean();
	}

	private void OnAuthorizationChanged()
	{
		if(AuthorizationChanged != null)
		{
			AuthorizationChanged();
		}
	}

	public event System.Action AuthorizationChanged;

	public bool IsStandAlone
	{
		get { return AuthorizationType == AuthorizationTypeSA; }
	}

	public string AuthorizationType
	{
		get 
		{
			// The cached result wins over settings. When the type is missing or empty it falls
			// back to "SA", so IsStandAlone is true before any authorization.
			var authorizationType = _authorization == null ? (_settings.KeyExists(AuthorizationTypeKey) ? _settings.Get(AuthorizationTypeKey) : null) : _authorization.AuthorizationType;
			if(string.IsNullOrEmpty(authorizationType))
			{
				return AuthorizationTypeSA;
			}
			return authorizationType;
		}
	}

	public event System.Action SessionChanged;

	public bool IsFirstLogin
	{
		// Reads Info with a null check, like AuthId.
		get { return _authorization != null && _authorization.Info != null && _authorization.Info.FirstAuth.GetValueOrDefault(); }
	}

	public string AuthId
	{
		// When Info is present but AuthId has no value, this yields "0" rather than null.
		get { return _authorization == null ? null : _authorization.Info == null ? null : _authorization.Info.AuthId.GetValueOrDefault().ToString(); }
	}

	public string SessionToken
	{
		get
		{
			// A stored empty session leaves the cache null, so settings are read again on every
			// access until a value appears.
			if(string.IsNullOrEmpty(_session) && _settings.KeyExists(SessionKey))
			{
				var session = _settings.Get(SessionKey);
				_session = string.IsNullOrEmpty(session) ? null : session;
			}
			return _session;
		}
	}

    public string LanmezaSessionToken
    {
        get
        {
            if (string.IsNullOrEmpty(_lanmezaSession) && _settings.KeyExists(LanmezaSessionTokenKey))
            {
                var session = _settings.Get(LanmezaSessionTokenKey);
                _lanmezaSession = string.IsNullOrEmpty(session) ? null : session;
            }
            return _lanmezaSession;
        }
    }

    public void SetLanmezaToken(string token)
    {
        _lanmezaSession = token;
        _settings.Set(LanmezaSessionTokenKey, token);
        // Any Lanmeza token change is treated as an authorization change.
        _dirty = true;
    }

	/// <summary>
	/// The event fires at most once for any number of changes made since the last call.
	/// </summary>
	public void Update()
    {
        if (_dirty)
        {
            OnAuthorizationChanged();
            _dirty = false;
        }
	}
}

}
