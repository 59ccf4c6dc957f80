/*
 * Holds one crash report as form fields; each property's attribute gives the HTTP content type and
 * field name, and the trace and description fields also name a file.
 */
using System.Net.Http;
using BelviRen.Network;

namespace BelviRen.Common.Portable.Social.Analytics.Models
{
    public class CrashModel
    {
        [FormProperty(typeof(StringContent), "log", FileName = "trace.txt")]
        public string Trace { get; set; }

        [FormProperty(typeof(ByteArrayContent), "description", FileName = "log.txt")]
        public byte[] Description { get; set; }

        [FormProperty(typeof(StringContent), "userID")]
        public string UserId { get; set; }

        [FormProperty(typeof(StringContent), "contact")]
        public string Contact { get; set; }
    }
}
