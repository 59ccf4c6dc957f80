namespace BelviRen.Social.Services.AppsFlyerService.Events
{
    /// <summary>
    /// Event with no values, only the "lanmeza_connect" name.
    /// </summary>
    public class LanmezaConnectEvent : AppsFlyerEvent
    {
        public LanmezaConnectEvent()
            : base("lanmeza_connect")
        {
        }
    }
}
