/*
 * Fields shared by most event models: the timestamp as a string and the session state.
 */
namespace BelviRen.Social.Analytics.Models
{
	class BaseClientEventModel : IClientEventModel
	{
		public string EventTs;
		public string SessionState;
	}
}
