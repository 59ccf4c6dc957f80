/*
 * Builds two UserInfoHolder instances over one file system, lock and ConfigManager, and checks
 * that what the first saves is what the second loads. A temporary content folder with an empty
 * daily.json feeds ConfigProvider through a ContentManager on a started TestActivity, which is
 * destroyed at the end. The class is the IDeviceInfoProvider and answers only the language and the
 * platform; its device-info calls throw.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Network;
using BelviRen.Social.Analytics;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;
using BelviRen.Tests.Pulse;
using Pulse.Content;
using Pulse.Storage;
using Xunit;

namespace BelviRen.Tests.Services
{
	[Collection("One activity")]
	public class ProfileTests : IDeviceInfoProvider
	{
		public string Language => "en";
		public string ResPlatform => "android";
		public DeviceInfo GetDeviceInfo() => throw new NotSupportedException();
		public Task<DeviceAuthorizationInfo> GetAuthorizationDeviceInfo() => throw new NotSupportedException();

		/// <summary>
		/// The profile and user that one start saves (encrypted, in the settings folder) are what
		/// the next start loads, the server's profile merged in even when it holds more bots; a new
		/// profile takes its daily prizes from the bundled daily.json.
		/// </summary>
		[Fact]
		public void SavedProfileAndUserAreLoadedByTheNextStart()
		{
			var content = Path.Combine(Path.GetTempPath(), "belviren-" + Path.GetRandomFileName());
			Directory.CreateDirectory(content);
			// "{}" gives a new profile an empty daily prize set, so loading does not fail on
			// missing content.
			File.WriteAllText(Path.Combine(content, "daily.json"), "{}");
			var fileSystem = GameFileSystem.Create();
			var activity = new TestActivity();
			activity.Start();
			using (var contentManager = new ContentManager(new global::Pulse.Game(activity.Platform), new FileStorage(content)))
			{
				var fileLock = new FileSystemLock();
				var configManager = new ConfigManager(fileSystem, fileLock, new CryptoManager());
				var authorization = new AuthorizationHolder(new SettingsManager(fileSystem, fileLock), new LaunchOptionsStore(), new ClientProperties());
				Func<UserInfoHolder> start = () => new UserInfoHolder(configManager, new JsonSerializer(), authorization,
					new ConfigProvider(new JsonSerializer(), new ConfigStore(configManager), contentManager, this));

				var first = start();
				first.UpdateProfile("{\"Bots\":[{\"Level\":1}]}", new User { UserId = "u1" });
				// The first update had one bot and this one has two. The next start must show
				// exactly levels 2 and 3, and Lives 3 comes from the User, because the JSON has no
				// Lives field.
				first.UpdateProfile("{\"Level\":7,\"Coins\":1500,\"Bots\":[{\"Level\":2},{\"Level\":3}]}", new User { UserId = "u1", Balance = 1500, Level = 7, Lives = 3 });
				// A zero GameTime update is what the test relies on to write the profile before
				// the second start reads it.
				first.Update(new global::Pulse.GameTime(TimeSpan.Zero, TimeSpan.Zero));

				var next = start();
				Assert.Equal(7, next.Profile.Level);
				Assert.Equal(1500, next.Profile.Coins);
				Assert.Equal(3, next.Profile.Lives);
				Assert.Equal(new[] { 2, 3 }, next.Profile.Bots.Select(bot => bot.Level));
				Assert.Equal("u1", next.GetUserInfo().UserId);
				// The balance must not appear in the Profile file as plain text, which holds
				// because ConfigManager is built with a CryptoManager.
				Assert.DoesNotContain("1500", File.ReadAllText(Path.Combine(fileSystem.SubstituteVars("$SETTINGS"), "Configs", "Profile")));
			}
			activity.Destroy();
		}
	}
}
