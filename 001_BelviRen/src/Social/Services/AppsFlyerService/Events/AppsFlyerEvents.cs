/*
 * Defines analytics events as a name plus a key/value dictionary. Subclasses fix the name, and the
 * purchase event fills its values in its constructor.
 */
using System.Collections.Generic;

namespace BelviRen.Social.Services.AppsFlyerService.Events
{
    public class AppsFlyerEvent
    {
        private readonly string _eventName;
        /// <summary>
        /// Protected so subclass constructors can add entries. Values returns this same dictionary,
        /// so callers can change it as well.
        /// </summary>
        protected readonly Dictionary<string, object> _values;

        public AppsFlyerEvent(string eventName)
        {
            _eventName = eventName;
            _values = new Dictionary<string, object>();
        }

        public string EventName
        {
            get { return _eventName; }
        }

        public Dictionary<string, object> Values
        {
            get { return _values; }
        }
    }

    public class FConnectEvent : AppsFlyerEvent
    {
        /// <summary>
        /// Carries only its name, with no values.
        /// </summary>
        public FConnectEvent() : base("fconnect")
        {
        }
    }

    internal class PurchaseEvent : AppsFlyerEvent
    {
        public PurchaseEvent(float price, string type, string contentId, string currency, int quantity) : base("purchase")
        {
            // Each key is added once to a new instance, so Add never meets a duplicate. Price and
            // quantity are stored boxed as float and int.
            _values.Add("af_revenue", price);
            _values.Add("af_content_type", type);
            _values.Add("af_content_id", contentId);
            _values.Add("af_currency", currency);
            _values.Add("af_quantity", quantity);
        }
    }

    public class LanmezaConnectEvent : AppsFlyerEvent
    {
        public LanmezaConnectEvent() : base("lanmeza_connect")
        {
        }
    }
}
