/*
 * Device details. Authorization info is awaitable while DeviceInfo is synchronous, alongside
 * ResPlatform and Language strings.
 */
using System.Threading.Tasks;
using BelviRen.Network;

namespace BelviRen.Social.Services
{
    public interface IDeviceInfoProvider
    {
        Task<DeviceAuthorizationInfo> GetAuthorizationDeviceInfo();

        DeviceInfo GetDeviceInfo();

        string ResPlatform { get; }

        string Language { get; }

    }
}
