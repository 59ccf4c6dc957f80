using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Network.Http;
using BelviRen.Server;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Network.Api.Gift.Dto;
using Xunit;

namespace BelviRen.Tests.Network
{
	/// <summary>
	/// The jobs of the server API client, through 006's services against the game server's
	/// stand-in, started here on a free port.
	/// </summary>
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class ServerApiTests : IDisposable
	{
		private readonly GameServer _server = PassThroughFacade.StartServer();
		private readonly PassThroughFacade _facade = new PassThroughFacade();
		private readonly AuthorizationApiService _authorization;
		private readonly GameApiService _game;
		private readonly GiftApiService _gift;

		public ServerApiTests()
		{
			_authorization = new AuthorizationApiService(_facade, new JsonSerializer(), _facade, new RequestSettings());
			_game = new GameApiService(_facade, new JsonSerializer(), _facade, new RequestSettings());
			_gift = new GiftApiService(_facade, new JsonSerializer(), _facade, new RequestSettings());
		}

		public void Dispose()
		{
			_server.Stop();
		}

		private Task<AuthorizationInfo> Authorize(string device)
		{
			return _authorization.Authorize(new AuthorizeRequest { DeviceInfo = new DeviceAuthorizationInfo { UniqueDeviceId = device } });
		}

		/// <summary>
		/// Signs the device in and ties the messenger's user of socialToken to its user.
		/// </summary>
		private async Task<string> SignInSocial(string device, string socialToken)
		{
			var session = (await Authorize(device)).Session;
			await _authorization.UpdateSocialAuthorization(new UpdateSocialAuthorizationRequest
			{
				Session = session,
				SocialInfo = new SocialAuthorizationInfo { SocialNetwork = "lanmeza", SocialToken = socialToken }
			});
			return session;
		}

		private Task SaveScore(string session, double score)
		{
			return _game.UpdateState(new StateRequest { Session = session, User = new User { Score = score } });
		}

		[Fact]
		public async Task DeviceIsAuthorizedAndOnlyItsSessionIsServed()
		{
			var first = await Authorize("device-1");
			var again = await Authorize("device-1");

			Assert.True(first.FirstAuth);
			Assert.Equal(first.AuthId, again.AuthId);
			Assert.NotEqual(first.AuthId, (await Authorize("device-2")).AuthId);
			var state = await _game.GetState(new BaseRequest { Session = again.Session });
			Assert.Equal(first.AuthId.ToString(), state.User.UserId);

			var refused = await Assert.ThrowsAsync<ServerException>(() => _game.GetState(new BaseRequest { Session = "never-handed-out" }));
			Assert.Equal("E_SESSION_EXPIRED", refused.Error.Message);
		}

		[Fact]
		public async Task StateIsSavedAndReadBack()
		{
			var session = (await Authorize("device-1")).Session;
			await _game.UpdateState(new StateRequest { Session = session, Data = "{\"coins\":12}", DeviceUid = "device-1", User = new User { Name = "Ann", Lives = 3 } });

			var state = await _game.GetState(new BaseRequest { Session = (await Authorize("device-1")).Session });

			Assert.Equal("{\"coins\":12}", state.Data);
			Assert.Equal("Ann", state.User.Name);
			Assert.Equal(3, state.User.Lives);
		}

		[Fact]
		public async Task GiftIsSentListedAndCollected()
		{
			var sender = await SignInSocial("device-1", "social-1");
			var receiver = await SignInSocial("device-2", "social-2");

			await _gift.SendGift(new GiftSendRequest { Session = sender, Type = "lives", ReceiverSocialIds = new List<string> { "social-2" } });
			var gifts = (await _gift.ListGifts(new BaseGiftRequest { Session = receiver })).Gifts;
			Assert.Equal("social-1", Assert.Single(gifts).Sender);
			Assert.Empty((await _gift.ListGifts(new BaseGiftRequest { Session = sender })).Gifts);

			await _gift.CollectGiftById(new CollectGiftsRequest
			{
				Session = receiver,
				Gifts = new List<TypedGifts> { new TypedGifts { Type = "lives", Ids = new List<string> { gifts[0].Id.ToString() } } }
			});
			Assert.Empty((await _gift.ListGifts(new BaseGiftRequest { Session = receiver })).Gifts);
		}

		[Fact]
		public async Task ScoresAreRankedForTheOtherUsers()
		{
			var low = await SignInSocial("device-1", "social-1");
			var high = await SignInSocial("device-2", "social-2");
			var viewer = await SignInSocial("device-3", "social-3");
			await SaveScore(low, 10);
			await SaveScore(high, 30);
			await SaveScore(viewer, 20);

			var scoreboard = await _game.GetScoreboard(new BaseRequest { Session = viewer });

			Assert.Equal(new[] { "social-2", "social-1" }, scoreboard.Friends.Select(f => f.SocialId));
			Assert.True(scoreboard.NextResetTime > scoreboard.CurrentTime);
		}

		[Fact]
		public async Task GameConfigIsReadUnlessTheClientHasItsCopy()
		{
			var session = (await Authorize("device-1")).Session;
			var asked = new List<GameConfigDto> { new GameConfigDto { ConfigKey = "config.json" } };

			var config = Assert.Single((await _game.GetGameConfig(new GetGameConfigRequest { Session = session, Config = asked })).Configs);
			Assert.Equal("config.json", config.ConfigKey);

			asked[0].Md5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(config.Config)));
			Assert.Empty((await _game.GetGameConfig(new GetGameConfigRequest { Session = session, Config = asked })).Configs);
		}
	}
}
