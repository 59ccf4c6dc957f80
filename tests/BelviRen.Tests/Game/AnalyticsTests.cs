using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Network;
using BelviRen.Network.Http;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;
using Xunit;

namespace BelviRen.Tests.Services
{
	/// <summary>
	/// The analytics services registered as the Bootstrapper registers them; the platform's part
	/// (HTTP client and network error handling, as the network tests give them; crash reports),
	/// which this path never calls, is played by the tests.
	/// </summary>
	public class AnalyticsTests : ISilentCrashTracker
	{
		[Fact]
		public async Task EachEventIsCachedFormattedForItsDescriptor()
		{
			var fileSystem = GameFileSystem.Create();
			var builder = new ContainerBuilder();
			builder.RegisterInstance(new Network.PassThroughFacade()).As<IHttpClientFactory>().As<IExceptionHandlerFacade>();
			builder.RegisterInstance(this).As<ISilentCrashTracker>();
			builder.RegisterInstance(fileSystem).As<ILocalFileSystem>();
			builder.RegisterType<FileSystemLock>().As<IFileSystemLock>().InstancePerLifetimeScope();
			builder.RegisterType<SettingsManager>().As<ISettingsManager>().InstancePerLifetimeScope();
			builder.RegisterInstance(new LaunchOptionsStore()).As<ILaunchOptionsStore>();
			builder.RegisterType<ClientProperties>().As<IClientProperties>().InstancePerLifetimeScope();
			builder.RegisterType<AuthorizationHolder>().As<IAuthorizationHolder>().As<ISessionHolder>().InstancePerLifetimeScope();
			builder.RegisterType<RequestSettings>().As<IRequestSettings>().InstancePerLifetimeScope();
			builder.RegisterType<JsonSerializer>().AsSelf().As<IJsonSerializer>().InstancePerLifetimeScope();
			builder.RegisterType<BelviRenAnalyticsService>().As<IAnalyticsService>().SingleInstance();
			builder.RegisterType<ClientEventsTracker>().As<IClientEventsTracker>();
			builder.RegisterType<GenericClientEventFormatter>().AsSelf();
			builder.RegisterType<SpecificClientEventFormatter>().AsSelf();
			builder.RegisterType<GenericClientEventsSender>().AsSelf();
			builder.RegisterType<SpecificClientEventsSender>().AsSelf();
			var analytics = builder.Build().Resolve<IAnalyticsService>();

			analytics.TrackEvent(new GenericEvent(GenericEvent.GenericEventType.Login)
				.AddEventName(GenericEvent.EventName.LoginAction)
				.AddEventValue(GenericEvent.EventValue.Succeeded));
			analytics.TrackEvent(new PushSentEvent("lives-full", 3600, "m1"));

			var row = await CachedEvent(fileSystem, "$ROOT/GenericClientEventsCache");
			Assert.StartsWith("[\"", row);
			Assert.Contains("\"online\",null,null,\"Login\",null,\"LoginAction\",\"Succeeded\"", row);
			var specific = await CachedEvent(fileSystem, "$ROOT/ClientEvetsCache");
			Assert.StartsWith("{\"eventType\":\"pushSentEvent\",\"eventData\":\"{", specific);
			Assert.Contains("\\\"uniqueIdentifier\\\":\\\"lives-full\\\",\\\"secToDisplay\\\":3600,\\\"messageId\\\":\\\"m1\\\"", specific);
		}

		private static async Task<string> CachedEvent(LocalFileSystem fileSystem, string folder)
		{
			for (var i = 0; i < 100; i++)
			{
				var file = fileSystem.GetDirectory(folder).GetFiles().FirstOrDefault(f => f.Size > 0);
				if (file != null)
					return System.IO.File.ReadAllText(file.Path);
				await Task.Delay(50);
			}
			return null;
		}

		public void TrackException(Exception e) => throw e;
	}
}
