/*
 * Uploads a list of event strings together with a session token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelviRen.Social.Analytics
{
    public interface IClientEventsSender
    {
        Task UploadEvents(List<string> events, string sessionToken);
    }
}
