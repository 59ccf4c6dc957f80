/*
 * Analytics event with a type string and a long timestamp, convertible to an IClientEventModel.
 */
namespace BelviRen.Social.Analytics.Events
{
    public interface IClientEvent
    {
        string EventType { get; set; }
        long EventTs { get; set; }

        IClientEventModel GetModel();
    }
}
