using System;
using System.IO;
using System.Threading.Tasks;
using Autofac;
using BelviRen.Common;
using BelviRen.Common.Portable;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Social.Analytics;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;
using BelviRen.Tests.Pulse;
using BelviRen.Tests.Services;
using Pulse;
using Pulse.Content;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Rules;
using Pulse.Scene;
using Pulse.Storage;
using Xunit;

namespace BelviRen.Tests.Lobby
{
	/// <summary>
	/// The profile and the configs as the Bootstrapper registers them. The platform's part is the
	/// Android crypto manager and, played by the test, the device's language and the bundled
	/// currencies and daily prize configs.
	/// </summary>
	[Collection("One activity")]
	public class LobbyTests : IDeviceInfoProvider
	{
		private const string Currencies = "{\"MaxLives\": 5, \"LiveReplenishTime\": 30, \"Lives\": [[1, 10], [5, 60]], \"Coins\": [[100, 5], [1000, 40]]}";

		[Fact]
		public void GemsBuyTheCoinsPackageAndAShortBalanceIsRefused()
		{
			WithGame((holder, config, game) =>
			{
				var profile = holder.Profile;
				profile.AddGems(50 - profile.Gems);
				var missing = 0;
				profile.OutOfGems += count => missing = count;
				int coins = profile.Coins, lives = profile.Lives;

				var coinsPackage = config.GetCoinsPackage(80);
				Assert.True(profile.PayGems(coinsPackage[1]));
				profile.AddCoins(coinsPackage[0]);
				var livesPackage = config.GetLivesPackage(5);
				Assert.False(profile.PayGems(livesPackage[1]));

				Assert.Equal(coins + 100, profile.Coins);
				Assert.Equal(45, profile.Gems);
				Assert.Equal(lives, profile.Lives);
				Assert.Equal(15, missing);
			});
		}

		[Fact]
		public void LivesCountDownAndRefillToTheMaximum()
		{
			WithGame((holder, config, game) =>
			{
				var profile = holder.Profile;
				profile.PayLives(profile.Lives, config.MaxLives);
				profile.LastLiveReplenishTime = DateTime.UtcNow - TimeSpan.FromMinutes(20);
				var button = new Node(game, game.ContentManager);
				var text = new BitmapTextNode(game, game.ContentManager) { Id = "lives" };
				button.AddChild(text);
				var states = Switch("count", "timer");
				button.StateMachine = states;
				states.Start();
				var timer = new LivesReplenishTimer();
				timer.Create(button, holder, config);

				timer.Start();
				timer.Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero));
				Assert.Equal("timer", states.ActiveState.Id);
				Assert.Matches("^(10:00|09:59)$", text.EditedLine.Text);

				profile.LastLiveReplenishTime -= TimeSpan.FromMinutes(11);
				timer.Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero));
				Assert.Equal(5, profile.Lives);
				Assert.True(DateTime.UtcNow - profile.LastLiveReplenishTime < TimeSpan.FromMinutes(1));

				timer.Stop();
				timer.Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero));
				Assert.Equal("count", states.ActiveState.Id);
				Assert.Equal("5", text.EditedLine.Text);
			});
		}

		/// <summary>
		/// A machine of two states, each entered on the event that names it.
		/// </summary>
		private static ExclusiveState Switch(params string[] names)
		{
			var machine = new ExclusiveState();
			var states = new ExclusiveState[names.Length];
			for (var i = 0; i < names.Length; i++)
				states[i] = new ExclusiveState { Id = names[i], ParentState = machine };
			foreach (var from in states)
				foreach (var to in states)
					from.AddTransition(new RuleTransition(to) { Rule = new ParameterRule<string>(to.Id) });
			return machine;
		}

		private void WithGame(Action<IUserInfoHolder, CurrenciesConfig, Game> check)
		{
			var configs = NativeTools.TempFile("");
			Directory.CreateDirectory(Path.Combine(configs, "en", "configs"));
			File.WriteAllText(Path.Combine(configs, "en", "configs", KnownConfigs.Currencies.GetDescription()), Currencies);
			File.WriteAllText(Path.Combine(configs, "en", "configs", KnownConfigs.DailyPrize.GetDescription()), "{}");
			var activity = new TestActivity();
			activity.Start();
			var game = new Game(activity.Platform);
			using (var content = new ContentManager(game, new FileStorage(configs)))
			{
				var builder = new ContainerBuilder();
				builder.RegisterInstance(content).As<IContentManager>();
				builder.RegisterInstance(this).As<IDeviceInfoProvider>();
				builder.RegisterType<CryptoManager>().As<ICryptoManager>();
				builder.RegisterInstance(GameFileSystem.Create()).As<ILocalFileSystem>();
				builder.RegisterType<FileSystemLock>().As<IFileSystemLock>().InstancePerLifetimeScope();
				builder.RegisterType<SettingsManager>().As<ISettingsManager>().InstancePerLifetimeScope();
				builder.RegisterInstance(new LaunchOptionsStore()).As<ILaunchOptionsStore>();
				builder.RegisterType<ClientProperties>().As<IClientProperties>().InstancePerLifetimeScope();
				builder.RegisterType<AuthorizationHolder>().As<IAuthorizationHolder>().As<ISessionHolder>().InstancePerLifetimeScope();
				builder.RegisterType<JsonSerializer>().AsSelf().As<IJsonSerializer>().InstancePerLifetimeScope();
				builder.RegisterType<ConfigStore>().As<IConfigStore>().ExternallyOwned();
				builder.RegisterType<ConfigManager>().InstancePerLifetimeScope();
				builder.RegisterType<ConfigProvider>().InstancePerLifetimeScope();
				builder.RegisterType<UserInfoHolder>().As<IUserInfoHolder>().SingleInstance();
				var container = builder.Build();
				check(container.Resolve<IUserInfoHolder>(), container.Resolve<ConfigProvider>().Get<CurrenciesConfig>(KnownConfigs.Currencies.GetDescription()), game);
			}
			activity.Destroy();
			Directory.Delete(configs, true);
		}

		public string Language => "en";

		public string ResPlatform => throw new NotSupportedException();

		public Task<DeviceAuthorizationInfo> GetAuthorizationDeviceInfo() => throw new NotSupportedException();

		public DeviceInfo GetDeviceInfo() => throw new NotSupportedException();
	}
}
