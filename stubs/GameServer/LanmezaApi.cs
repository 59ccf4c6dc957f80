// Stand-in for the messenger's web API (a sign-in service), as 007's LanmezaApiService calls it:
// POST {path}/profile, /activity, /addressbook and /messages with the app's id and the user's token.
// There is no messenger to ask, so a token stands for its user (as in GameApi): the users are those
// that have called here, kept in memory. A call without a token is answered NOT_AUTHENTICATED.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelviRen.Server
{
    public class LanmezaApi
    {
        // The messenger's status codes (007's LanmezaStatus).
        private const int Success = 0;
        private const int NotAuthenticated = 5;
        private const int ReceiverNotRegistered = 6;
        private const int InvalidMessageType = 8;

        /// <summary>
        /// Each user seen (its token) and the apps it has called from.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> _users = new Dictionary<string, HashSet<string>>();

        public string Answer(string path, string body)
        {
            var request = JObject.Parse(body);
            var appId = (string)request["appId"];
            var user = (string)request["token"];
            var method = path.Substring(path.LastIndexOf('/') + 1);
            if (method == "messages")
            {
                return JsonConvert.SerializeObject(SendMessages(user, appId, request));
            }
            if (method != "profile" && method != "activity" && method != "addressbook")
            {
                throw new InvalidOperationException("unknown method " + method);
            }
            if (string.IsNullOrEmpty(user))
            {
                return JsonConvert.SerializeObject(new { status = NotAuthenticated });
            }
            See(user, appId);
            switch (method)
            {
                case "profile":
                    return JsonConvert.SerializeObject(new { status = Success, id = user, name = user, photo = user });
                case "addressbook":
                    // The other users seen; has: the contact has called from the same app.
                    var book = _users.Where(u => u.Key != user)
                        .ToDictionary(u => u.Key, u => new { name = u.Key, photo = u.Key, has = u.Value.Contains(appId) });
                    return JsonConvert.SerializeObject(new { status = Success, appAddressBook = book });
                default:
                    return JsonConvert.SerializeObject(new { status = Success });
            }
        }

        private void See(string user, string appId)
        {
            HashSet<string> apps;
            if (!_users.TryGetValue(user, out apps))
            {
                _users[user] = apps = new HashSet<string>();
            }
            apps.Add(appId ?? "");
        }

        /// <summary>
        /// One status per receiver; a message delivered is printed on the console.
        /// </summary>
        private List<object> SendMessages(string user, string appId, JObject request)
        {
            var type = (int?)request["type"] ?? 0;
            var receivers = request["userIds"] == null ? new List<string>() : request["userIds"].ToObject<List<string>>();
            if (!string.IsNullOrEmpty(user))
            {
                See(user, appId);
            }
            return receivers.Select(receiver =>
            {
                var status = string.IsNullOrEmpty(user) ? NotAuthenticated
                    : !_users.ContainsKey(receiver) ? ReceiverNotRegistered
                    : type < 1 || type > 5 ? InvalidMessageType
                    : Success;
                if (status == Success)
                {
                    Console.WriteLine("messenger: message " + type + " from " + user + " to " + receiver + ": " + request["title"] + " " + request["img"]);
                }
                return (object)new { userId = receiver, status };
            }).ToList();
        }
    }
}
