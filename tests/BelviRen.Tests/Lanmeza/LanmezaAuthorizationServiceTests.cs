using System;
using System.Threading.Tasks;
using BelviRen.Lanmeza;
using BelviRen.Network;
using BelviRen.Network.Http;
using BelviRen.Social.Analytics;
using BelviRen.Social.Services;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Lanmeza
{
	/// <summary>
	/// The game server's sign-in of the messenger build, against the game server's stand-in; the
	/// device and the messenger's token held are played by the test.
	/// </summary>
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class LanmezaAuthorizationServiceTests : IApplicationInfo, IDeviceInfoProvider, ISessionHolder
	{
		public string AppVersion => "1.0";
		public string ResPlatform => "android";
		public string Language => "en";
		public string SessionToken => null;
		public string LanmezaSessionToken { get; private set; }
		public event Action SessionChanged = () => { };
		public Task<DeviceAuthorizationInfo> GetAuthorizationDeviceInfo() => Task.FromResult(new DeviceAuthorizationInfo { UniqueDeviceId = "device-1" });
		public DeviceInfo GetDeviceInfo() => new DeviceInfo { UniqueDeviceId = "device-1" };

		[Fact]
		public async Task TheSignInCarriesTheMessengersTokenWhenOneIsHeld()
		{
			var server = PassThroughFacade.StartServer();
			try
			{
				var facade = new PassThroughFacade();
				var api = new AuthorizationApiService(facade, new JsonSerializer(), facade, new RequestSettings());
				var service = new LanmezaAuthorizationService(api, this, this, new LaunchOptionsStore(), new AppsFlyerServiceStub(), new ClientProperties(), this, facade);

				var device = await service.AuthorizeDeviceLocal();
				LanmezaSessionToken = "alice";
				var again = await service.AuthorizeByKey(device.AuthorizationKey);

				Assert.Equal("SA", device.AuthorizationType);
				Assert.Equal("lanmeza", again.AuthorizationType);
				Assert.Equal(device.Info.AuthId, again.Info.AuthId);
			}
			finally
			{
				server.Stop();
			}
		}
	}
}
