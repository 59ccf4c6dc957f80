/*
 * Supplies device authorization info asynchronously, along with the device language.
 */
using System.Threading.Tasks;
using BelviRen.Network;

namespace BelviRen.Social.Services
{
	public interface IDeviceInfoProvider
	{
		Task<DeviceAuthorizationInfo> GetDeviceInfo();

		string Language { get; }
	}
}
