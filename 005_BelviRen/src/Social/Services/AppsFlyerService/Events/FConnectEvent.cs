/*
 * An event named "fconnect" that carries no values.
 */
namespace BelviRen.Social.Services.AppsFlyerService.Events
{
    public class FConnectEvent : AppsFlyerEvent
    {
        public FConnectEvent()
            : base("fconnect")
        {
        }
    }
}
