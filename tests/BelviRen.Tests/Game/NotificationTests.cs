/*
 * Checks that the container's INotificationsService schedules local pushes, with the host output
 * showing "alarm set". A service resolved in a new lifetime scope must then find them in its
 * store. Cancelling a stored push returns its entry with its id the first time and null after
 * that.
 */
using System;
using Autofac;
using BelviRen.Notifications;
using BelviRen.Tests.Android;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Services
{
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class NotificationTests
	{
		[Fact]
		public void ALocalPushIsScheduledAndStaysStoredUntilCancelled()
		{
			using (var app = new App())
			{
				var notifications = app.Bootstrapper.Resolve<INotificationsService>();
				notifications.SendLocalPush("Lives", "Your lives are full", "lives", TimeSpan.FromHours(1), "1");
				notifications.SendLocalPush("Gift", "A friend sent a gift", "gift", TimeSpan.FromMinutes(5), "2");
				Assert.Contains("alarm set", app.Output);

				// The app started again finds them in its store.
				var restarted = app.Bootstrapper.Resolve<ILifetimeScope>().BeginLifetimeScope().Resolve<INotificationsService>();
				Assert.Equal("1", restarted.CancelLocalPush("Lives", "Your lives are full", "lives").Id);
				// The push under id "1" was cancelled on the line above, so the same cancel now
				// finds nothing.
				Assert.Null(restarted.CancelLocalPush("Lives", "Your lives are full", "lives"));
				Assert.Equal("2", restarted.CancelLocalPush("Gift", "A friend sent a gift", "gift").Id);
			}
		}
	}
}
