using System;
using BelviRen.Network;
using BelviRen.Notifications;
using Xunit;

namespace BelviRen.Tests.Services
{
	public class NotificationTests
	{
		[Fact]
		public void LocalPushesStayInTheStoreUntilCancelled()
		{
			var fileSystem = GameFileSystem.Create();
			fileSystem.GetDirectory("$SETTINGS").Create();
			var store = new LocalNotificationStore(fileSystem, null);
			var service = new NotificationServiceStub(new JsonSerializer(), store);
			service.SendLocalPush("Lives", "Your lives are full", "lives", TimeSpan.FromHours(1), "1");
			service.SendLocalPush("Gift", "A friend sent a gift", "gift", TimeSpan.FromMinutes(5), "2");

			var restarted = new NotificationServiceStub(new JsonSerializer(), store);
			var cancelled = restarted.CancelLocalPush("Lives", "Your lives are full", "lives");

			Assert.Equal("1", cancelled.Id);
			Assert.Null(new NotificationServiceStub(new JsonSerializer(), store).CancelLocalPush("Lives", "Your lives are full", "lives"));
			Assert.Equal("2", new NotificationServiceStub(new JsonSerializer(), store).CancelLocalPush("Gift", "A friend sent a gift", "gift").Id);
		}
	}
}
