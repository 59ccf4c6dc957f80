using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Common.PersonalOffers;
using BelviRen.Network.Utils;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Services;
using BelviRen.Social.Utils;
using Pulse;
using Xunit;

namespace BelviRen.Tests.Services
{
	/// <summary>
	/// The game's timers take the engine's default pulser, a static, so this runs apart.
	/// </summary>
	[CollectionDefinition("Game timer", DisableParallelization = true)]
	public class GameTimerCollection
	{
	}

	[Collection("Game timer")]
	public class PersonalOfferTests : IFramePulse, IPaymentPageService
	{
		public event Action<float> FramePulsate;
		public float TimeScale { get; set; }

		/// <summary>
		/// Offers activated in an earlier session: the one whose time is not up comes back with
		/// its first start, expires on the game's timer once its time is up, and its trigger then
		/// cools down; the one whose time ran out meanwhile stays gone. Nothing here asks the
		/// server.
		/// </summary>
		[Fact]
		public async Task RestoredOfferKeepsItsStartExpiresAndItsTriggerCoolsDown()
		{
			GameTimer.SetDefaultPulser(this);
			UserInfoHolder.UserId = "u1";
			var settings = new SettingsManager(GameFileSystem.Create(), new FileSystemLock());
			var active = settings.GetSettingsStore("PO").GetOrAddSection("AOu1");
			active.Set("7", DateTime.Now.AddSeconds(-600).ToString("yyyyMMdd-HHmmss"));
			active.Set("8", DateTime.Now.AddSeconds(-700).ToString("yyyyMMdd-HHmmss"));
			var manager = new PersonalOfferManager(settings, null);
			var events = new List<string>();
			manager.OfferRestored += offer => events.Add("restored " + offer.PersonalOffer.Id);
			manager.OfferExpired += offer => events.Add("expired " + offer.Trigger);

			manager.Init(new PersonalOfferResponse { PersonalOffers = new List<PersonalOffer>
			{
				new PersonalOffer { Id = 7, TriggerType = Offer.OnOpenShopScreen, DurationInSeconds = 602, CooldownInSeconds = 600 },
				new PersonalOffer { Id = 8, TriggerType = Offer.OnOpenShopScreen, DurationInSeconds = 600, CooldownInSeconds = 600 }
			} });
			Assert.Equal(new[] { "restored 7" }, events);

			Thread.Sleep(2100);
			FramePulsate(1000);
			Assert.Equal(new[] { "restored 7", "expired OnOpenShopScreen" }, events);
			Assert.Null(manager.ActiveOffer);
			Assert.StartsWith("(600;", settings.GetSettingsStore("PO").GetSection("CDu1").Get("OnOpenShopScreen"));
			await manager.ActivateOfferById("7");
			Assert.Null(manager.ActiveOffer);
		}

		/// <summary>
		/// The server's check of the offer fails (TrackPersonalOfferSafe gives null), then refuses it
		/// (no validated offer): the trigger activates nothing.
		/// </summary>
		[Fact]
		public async Task TriggeredOfferThatTheServerFailsOrRefusesIsNotActivated()
		{
			GameTimer.SetDefaultPulser(this);
			UserInfoHolder.UserId = "u2";
			var manager = new PersonalOfferManager(new SettingsManager(GameFileSystem.Create(), new FileSystemLock()), this);
			manager.Init(new PersonalOfferResponse { PersonalOffers = new List<PersonalOffer>
			{
				new PersonalOffer { Id = 9, TriggerType = Offer.OnOpenShopScreen, DurationInSeconds = 60, PaymentOption = new PaymentOption() }
			} });

			foreach (var reply in new[] { null, new PersonalOfferResponse() })
			{
				_trackReply = reply;
				Assert.False(await manager.LogTrigger(TriggerType.OnOpenShopScreen, true));
				Assert.Null(manager.ActiveOffer);
			}
		}

		private PersonalOfferResponse _trackReply;

		public Task<PersonalOfferResponse> TrackPersonalOfferSafe(PersonalOffer po) { return Task.FromResult(_trackReply); }
		public Task<Maybe<PaymentPageResponse>> GetPaymentPages() { throw new NotSupportedException(); }
		public Task<PersonalOfferResponse> ListPersonalOffers() { throw new NotSupportedException(); }
	}
}
