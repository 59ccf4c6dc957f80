using System.IO;
using System.Linq;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Social.Analytics;
using BelviRen.Tests.Android;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Services
{
	/// <summary>
	/// The app's analytics: an event is cached in its descriptor's folder, formatted as its row,
	/// and the cache goes to the server when it is sent out, as the settings screen does.
	/// </summary>
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class AnalyticsTests
	{
		[Fact]
		public void AnEventIsCachedAsItsRowThenUploadedWhenTheCacheIsSentOut()
		{
			using (var app = new App())
			{
				var analytics = app.Bootstrapper.Resolve<IAnalyticsService>();
				var cache = Path.Combine(app.Personal, "GenericClientEventsCache");
				var row = "\"online\",null,null,\"Login\",null,\"LoginAction\",\"Succeeded\"";

				analytics.TrackEvent(new GenericEvent(GenericEvent.GenericEventType.Login)
					.AddEventName(GenericEvent.EventName.LoginAction)
					.AddEventValue(GenericEvent.EventValue.Succeeded));
				for (var frames = 0; !Directory.GetFiles(cache).Any(f => File.ReadAllText(f).Contains(row)) && frames < 3000; frames += 6)
					app.Host.RunFrames(6);

				analytics.SendOutCache(app.Session);
				app.WaitFor("events client_events: ");
				Assert.Contains(row, app.Output.Substring(app.Output.IndexOf("events client_events: ")));
			}
		}
	}
}
