/*
 * Declares a formatter that turns an IClientEvent into a string. Also declares a BigQueryType enum
 * of four column types, Timestamp through Float.
 */
using BelviRen.Social.Services;
using BelviRen.Social.Analytics.Events;

namespace BelviRen.Common.Social.Analytics
{
    public interface IClientEventFormatter
    {
        string Format(IClientEvent clientEvent);
    }


    public enum BigQueryType
    {
        Timestamp,
        Integer,
        String,
        Float
    }
}
