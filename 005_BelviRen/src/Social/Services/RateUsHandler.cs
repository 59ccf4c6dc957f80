/*
 * Decides when to show the rate-us popup and records when it was last shown. The popup is due when
 * more hours than the configured period have passed since the stored last-open time and the
 * player's level is at least the configured minimum. If the player accepts, the store-opening
 * operation runs, and the time is saved in both cases. Any exception in that sequence is
 * swallowed.
 */
using System.Threading.Tasks;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Play;
using BelviRen.Play.Configs;
using BelviRen.Social.Operations;
using BelviRen.Social.Settings;
using BelviRen.Network.Utils;


namespace BelviRen.Social.Services
{
public class RateUsHandler: IRateUsHandler 
{
    /// <summary>
    /// The initializer value of 84 is always replaced in the constructor by the RateUsPeriod from
    /// the message config.
    /// </summary>
    private readonly int _triggeredTimeInHours = 84;
    private const string RateUsKey = "rateus";
    private const string LastOpenKey = "lastOpen";

    private readonly IOperationExecutor _operationExecutor;
    private readonly ISettingsSection _settingsSection;
    private readonly GameConfig _gameConfig;
    private readonly IScreenShower _screenShower;
    private readonly MenuNodesFactory _nodesFactory;
    private readonly IUserInfoHolder _userInfo;

    public RateUsHandler(IOperationExecutor operationExecutor, 
                         ISettingsManager settingsManager,
                         BelviRen.Common.ConfigProvider configProvider,
                         IScreenShower screenShower, 
                         MenuNodesFactory nodesFactory,
       				     IUserInfoHolder userInfo)
    {
        _operationExecutor = operationExecutor;
        _settingsSection = settingsManager.GetMainSection(RateUsKey);
        _gameConfig = configProvider.Get<GameConfig>(BelviRen.Common.KnownConfigs.Config.GetDescription());
       
        var messageConfig = configProvider.Get<MessageConfig>(BelviRen.Common.KnownConfigs.Message.GetDescription());
       
        _triggeredTimeInHours = messageConfig.RateUsPeriod;
        _screenShower = screenShower;
        _nodesFactory = nodesFactory;
        _userInfo = userInfo;
    }

    private System.DateTime GetLastOpen() {
        return GetDefaultDateFromSettings(LastOpenKey);
    }

    /// <summary>
    /// A missing or unparsable value gives DateTime.MinValue, so the time condition is met on the
    /// first check.
    /// </summary>
    private System.DateTime GetDefaultDateFromSettings(string key) {
        if(!_settingsSection.KeyExists(key)) {
            return System.DateTime.MinValue;
        }

        System.DateTime result;
        if(System.DateTime.TryParse(_settingsSection.Get(key), out result)) {
            return result;
        }

        return System.DateTime.MinValue;
    }

    private bool NeedToRate 
    {
        // With a period of 84 hours, a popup last shown 100 hours ago is due if the player's level
        // is at least RateUsMinLevel, while one shown 50 hours ago is not.
        get { return ((System.DateTime.Now - GetLastOpen()).TotalHours > _triggeredTimeInHours) && !(_userInfo.Profile.Level < _gameConfig.RateUsMinLevel); }
    }

    public async Task DoRateUsIfNeeded() 
    {
        if(NeedToRate) {
            await TryRateUs();
        }
    }

    public async Task TryRateUs() {
        try {
            // The awaited result is true when the player accepts the popup.
            var rateUsAnswer = await new RateUsPopup(_screenShower, _nodesFactory).Show().ConfigureAwait(false);
            if(rateUsAnswer) {
                await _operationExecutor.StartOperation<OpenStoreOperation>().ConfigureAwait(false);
            }

            // The time is saved as local time in the current culture's default format and read
            // back by DateTime.TryParse. If the popup or the operation throws, this line is
            // skipped, the old time stays and the popup can be due again on the next check.
            _settingsSection.Set(LastOpenKey, System.DateTime.Now.ToString());
        } catch {}
    }
}
}
