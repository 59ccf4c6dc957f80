/*
 * Declares asynchronous ways to obtain a DeviceAuthorizationResult: by key, locally on the device,
 * or from social info. The local and social forms can each take a selected user.
 */
using System.Threading.Tasks;

namespace BelviRen.Network
{
	public interface IAuthorizationService
	{
		Task<DeviceAuthorizationResult> AuthorizeByKey(string key);
	    Task<DeviceAuthorizationResult> AuthorizeDeviceLocal();
	    Task<DeviceAuthorizationResult> AuthorizeDeviceLocal(string selectedUser);
        Task<DeviceAuthorizationResult> AuthorizeSocial(SocialAuthorizationInfo socialInfo);
	    Task<DeviceAuthorizationResult> AuthorizeSocial(SocialAuthorizationInfo socialInfo, string selectedUser);

	    /// <summary>
	    /// Unlike the authorization calls, this one yields a plain string rather than a
	    /// DeviceAuthorizationResult.
	    /// </summary>
	    Task<string> UpdateSocialAuthorization(UpdateSocialAuthorizationRequest request);
	}
}
