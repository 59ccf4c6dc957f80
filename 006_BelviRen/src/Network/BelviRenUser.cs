/*
 * Plain data holder for a user's names, avatar URL and identifier.
 */
namespace BelviRen.Network
{
	public class BelviRenUser
	{
		public string FirstName;
		public string LastName;
		public string FullName;
		public string AvatarUrl;
		public string Id;
	}
}
