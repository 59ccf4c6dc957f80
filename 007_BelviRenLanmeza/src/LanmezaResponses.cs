using System.Collections.Generic;

namespace BelviRen.Lanmeza
{
    /// <summary>
    /// A reply of the messenger's web API; status takes LanmezaStatus's values.
    /// </summary>
    public class BaseResponse
    {
        public int status;
    }

    /// <summary>
    /// The signed-in user's profile; Photo is the id that LanmezaAuthConfig.AvatarUrl takes.
    /// </summary>
    public class LanmezaUser : BaseResponse
    {
        public string Id;
        public string Name;
        public string Photo;
    }

    /// <summary>
    /// One contact of the address book; Has tells that the contact has the game.
    /// </summary>
    public class LanmezaContact
    {
        public string Name;
        public string Photo;
        public bool Has;
    }

    /// <summary>
    /// The user's address book, keyed by the contacts' user ids.
    /// </summary>
    public class LanmezaAddressBookWithStatus : BaseResponse
    {
        public Dictionary<string, LanmezaContact> AppAddressBook;
    }

    /// <summary>
    /// The status of a message for one of its receivers.
    /// </summary>
    public class LanmezaMessageResponseWithId : BaseResponse
    {
        public string userId;
    }
}
