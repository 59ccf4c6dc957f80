using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Common.Contests;
using BelviRen.Network;
using BelviRen.Network.Http;
using BelviRen.Utils;
using BelviRen.Payments;
using BelviRen.Social.Network.Api.Payment.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Operations.Contests;
using BelviRen.Social.Services;
using BelviRen.Tests.Android;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Services
{
	/// <summary>
	/// The jobs that the lobby's screens and timers start against the game's server, started
	/// through the app's operation executor as they start them (their screens need scenes).
	/// </summary>
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class ServerJobsTests : IClassFixture<App>, ISessionHolder
	{
		private readonly App _app;
		private readonly IOperationExecutor _operations;

		public ServerJobsTests(App app)
		{
			_app = app;
			_operations = app.Bootstrapper.Resolve<IOperationExecutor>();
			// Session runs the app's frames until the server authorizes the device, and fails the
			// test after 3000 frames without a token.
			Assert.NotNull(app.Session);
		}

		[Fact]
		public async Task TheSyncedProfileIsTheServersAndItsUserTheDevices()
		{
			var holder = _app.Bootstrapper.Resolve<IUserInfoHolder>();
			// Adds the difference so the coins end at exactly 123 whatever the shared profile
			// held: from 50 coins this adds 73.
			holder.Profile.AddCoins(123 - holder.Profile.Coins);

			await _operations.StartOperation<SyncUserProfileOperation>();

			Assert.False(string.IsNullOrEmpty(UserInfoHolder.UserId));
			var kept = await _app.Bootstrapper.Resolve<ISocialService>().GetProfile();
			// The server's stored profile data, decoded, holds the device's 123 coins, so the sync
			// uploaded the local profile.
			Assert.Equal(123, Profile.Load(kept.Value.ProfileData.AsMemoryStream()).Coins);
		}

		[Fact]
		public async Task TheOvertakenRivalsOfASyncThatTheServerRefusesAreSentWithTheNext()
		{
			var holder = _app.Bootstrapper.Resolve<IUserInfoHolder>();
			var scoreBoard = _app.Bootstrapper.Resolve<IScoreBoardSocialInfo>();
			var rivals = _app.Bootstrapper.Resolve<RivalsHolder>();
			var facade = new PassThroughFacade();
			// Requests from this service carry this class's SessionToken, and the pass-through
			// facade retries nothing, so a refusal ends the sync.
			var expired = new SocialService(new GameApiService(facade, new JsonSerializer(), facade, new RequestSettings()), this, holder, new CryptoManager(), scoreBoard);
			var overtaken = new[] { "2" };
			rivals.SetOvertakenRivals(overtaken);

			await new SyncUserProfileOperation(_operations, expired, scoreBoard, holder, rivals).Execute();
			// The failed sync leaves the same overtaken array in place for the next sync.
			Assert.Same(overtaken, rivals.GetOvertakenRivals());

			await _operations.StartOperation<SyncUserProfileOperation>();
			// The executor's sync carries the app's real session; once it succeeds, the rivals are
			// cleared.
			Assert.Null(rivals.GetOvertakenRivals());
		}

		/// <summary>
		/// The token the failing service sends.
		/// </summary>
		public string SessionToken => "a session the server never gave";
		public string LanmezaSessionToken => null;
		public event Action SessionChanged { add { } remove { } }

		[Fact]
		public async Task AWeeksScoreboardIsCollectedOnce()
		{
			var scoreboard = _app.Bootstrapper.Resolve<IScoreBoardHolder>();
			// Moving the server's clock a week ahead gives the update a finished week to report.
			_app.Server.PassTime(TimeSpan.FromDays(7));

			await _operations.StartOperation<UpdateScoreBoardOperation>();
			var week = scoreboard.GetPreviousScoreBoard();
			Assert.NotNull(week.ScoreBoard);
			Assert.InRange(week.NextResetTime - week.CurrentTime, TimeSpan.Zero, TimeSpan.FromDays(7));

			// As the weekly reward does once it is given: collect, then the scoreboard again.
			await _operations.StartOperation<CollectScoreBoardOperation>();
			await _operations.StartOperation<UpdateScoreBoardOperation>();
			Assert.Null(scoreboard.GetPreviousScoreBoard().ScoreBoard);
		}

		[Fact]
		public async Task TheRunningContestEndsWithinTheWeek()
		{
			var contest = await _operations.StartOperation<GetRunningContestsOperation, RunningContestInfo>();

			Assert.True(contest.Id > 0);
			Assert.InRange(contest.LeftTime, TimeSpan.FromSeconds(1), TimeSpan.FromDays(7));
		}

		[Fact]
		public async Task TheInstallationIsTrackedOnce()
		{
			await _operations.StartOperation<TrackInstallationOperation>();
			await _operations.StartOperation<TrackInstallationOperation>();

			_app.WaitFor("install source: ");
			// Two starts produce one install line, and its device id is not empty.
			Assert.Single(Regex.Matches(_app.Output, "install source: .*\"adProviderUniqueDeviceId\":\"[^\"]+\""));
		}

		[Fact]
		public async Task APurchaseThatTheStoreLeavesUnpaidIsCancelledAndGivesNothing()
		{
			var profile = _app.Bootstrapper.Resolve<IUserInfoHolder>().Profile;
			var gems = profile.Gems;
			// Payments must be initialized before the payment service can take a purchase.
			await _operations.StartOperation<InitializePaymentsOperations>();

			// As PurchaseOperation asks the payment service, under the loading screen's scene.
			var status = await _app.Bootstrapper.Resolve<IPaymentService>().Purchase(
				new PaymentOption { Id = 1, Type = PurchaseOperation.GemsOptionType, EndValue = 100, ProviderProductId = "gems_100" },
				new PurchaseTrackingData { Source = PaymentSource.PaymentPage });

			Assert.True(status.IsCancelled());
			Assert.Equal(gems, profile.Gems);
		}
	}
}
