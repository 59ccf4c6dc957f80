using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelviRen.Lanmeza
{
    public interface ILanmezaApiService
    {
         Task<string> Login();
         Task<LanmezaUser> GetProfile();
         Task<BaseResponse> OnActiveUser();
         Task<LanmezaAddressBookWithStatus> GetFriends();
         /// <summary>
         /// Returns one response per user with that user's status; the messageType value follows
         /// LanmezaMessageType.
         /// </summary>
         Task<List<LanmezaMessageResponseWithId>> SendRewardMessage(int messageType, string title, string img, string buttonText, params string[] userIds);
    }

    /// <summary>
    /// The numbers are sent as the message type, so existing values must not be renumbered.
    /// </summary>
    public enum LanmezaMessageType //type
    {
        /// <summary>
        /// 1 - Invite
        /// </summary>
        Invite = 1,

        /// <summary>
        /// 2 - Help
        /// </summary>
        Help = 2,

        /// <summary>
        /// 3 - Beatme
        /// </summary>
        Beatme = 3, 

        /// <summary>
        /// 4 - Reward
        /// </summary>
        Reward = 4,

        /// <summary>
        /// 5 - AskLife
        /// </summary>
        AskLife = 5,
    };

    /// <summary>
    /// Status codes returned per user by the message API. Only SUCCESS counts as delivered; every
    /// other value is recorded as a failure. The values are compared as ints with the response
    /// status, so they must match the service's numbers exactly.
    /// </summary>
    public enum LanmezaStatus
    {
        //Success messages:

        /// <summary>
        /// 0 Success. Message is sent and awaits user confirmation.
        /// </summary>
        SUCCESS = 0, 

        //Failure messages:

        /// <summary>
        /// 1 Access denied, internal failure
        /// </summary>
        INTERNAL_FAILURE = 1,

        /// <summary>
        /// 2 AppId is bad
        /// </summary>
        BAD_APPID = 2,

        /// <summary>
        /// 3 Sending messages is not allowed with this AppId. Please contact Apps & Games team.
        /// </summary>
        NOT_PERMITTED = 3, 

        /// <summary>
        /// 4 Request not authenticated - AuthKey is invalidate/receiver is not registered + remove from contacts
        /// </summary>
        NOT_REGISTERED = 4, 

        /// <summary>
        /// 5 Request not authenticated - AuthKey is invalidate/receiver is not registered + remove from contacts
        /// </summary>
        NOT_AUTHENTICATED = 5, 

        /// <summary>
        /// 6 User is not registered to the service. Remove from contacts.
        /// </summary>
        RECEIVER_NOT_REG = 6,

        /// <summary>
        /// 7 The message was not generated properly.
        /// </summary>
        INVALID_DATA = 7, 

        /// <summary>
        /// 8 Message type is not supported
        /// </summary>
        INVALID_MESSAGE_TYPE = 8,

        /// <summary>
        /// 9 Destination ID is not valid
        /// </summary>
        INVALID_DESTINATION = 9, 

        /// <summary>
        /// 10 User has no suitable devices and hence not able to see the message.
        /// </summary>
        NO_SUITABLE_DEVICE = 10, 

        /// <summary>
        /// 11 Mandatory parameters are missing
        /// </summary>
        APPS_API_BAD_PARAMETERS = 11, 

        /// <summary>
        /// 12 The application has been blocked.
        /// </summary>
        APPS_API_APP_BLOCKED = 12,

        /// <summary>
        /// 13 Waiting for message receive timed out on Lanmeza servers, message status unknown.
        /// </summary>
        APPS_API_TIMEOUT = 13, 

        /// <summary>
        /// 14 The application message type has been blocked
        /// </summary>
        APPS_API_MESSAGE_TYPE_BLOCKED = 14,

        /// <summary>
        /// -200
        /// </summary>
        REST_STATUS_NO_POST_DATA = -200, 
    }
}
