/*
 * Describes a crash report as multipart form parts: each property's FormProperty names its
 * HttpContent type and field name, and Trace and Description also carry upload file names.
 */
using System.Net.Http;
using BelviRen.Network;

namespace BelviRen.Common.Portable.Social.Analytics.Models {
	public class CrashModel {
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
