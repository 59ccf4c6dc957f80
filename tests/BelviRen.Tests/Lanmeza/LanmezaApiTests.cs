using System;
using System.Linq;
using System.Threading.Tasks;
using BelviRen.Lanmeza;
using BelviRen.Network;
using BelviRen.Server;
using BelviRen.Social.Services;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Lanmeza
{
	/// <summary>
	/// The messenger's sign-in and web API through LanmezaApiService, against the stand-in that the
	/// game server's stand-in serves, started here on a free port.
	/// </summary>
	public class LanmezaApiTests : IDisposable
	{
		/// <summary>
		/// The messenger app's side on the device: the reply it hands back, the token the game holds.
		/// </summary>
		private class Messenger : IAppToAppCommunicator, ISessionHolder
		{
			public string Reply;
			public string Sent;
			public string LanmezaSessionToken { get; set; }
			public string SessionToken => null;
			public event Action SessionChanged = () => { };

			public Task<string> SendMessageAsync(string urlToSend, string urlPrefixToReceive)
			{
				Sent = urlToSend + " " + urlPrefixToReceive;
				return Task.FromResult(Reply);
			}
		}

		private readonly GameServer _server = new GameServer();
		private readonly LanmezaAuthConfig _config = new LanmezaAuthConfig("1007") { LanmezaAppId = "com.lanmeza.voip" };

		public LanmezaApiTests()
		{
			var address = "http://127.0.0.1:" + PassThroughFacade.FreePort();
			_server.Start(address + "/");
			_config.ApiUrl = address + "/lanmeza";
		}

		public void Dispose()
		{
			_server.Stop();
		}

		private LanmezaApiService Service(Messenger messenger)
		{
			return new LanmezaApiService(_config, messenger, messenger, new PassThroughFacade(), new JsonSerializer());
		}

		private LanmezaApiService SignedIn(string token)
		{
			return Service(new Messenger { LanmezaSessionToken = token });
		}

		[Fact]
		public async Task LoginReadsTheTokenFromTheMessengersReply()
		{
			var messenger = new Messenger { Reply = "vb1007://auth?token=alice&name=Alice" };

			Assert.Equal("alice", await Service(messenger).Login());
			Assert.StartsWith("com.lanmeza.voip://auth?appId=1007", messenger.Sent);
			Assert.EndsWith(" vb1007", messenger.Sent);

			// No messenger on the device: the communicator hands back an empty reply.
			messenger.Reply = string.Empty;
			await Assert.ThrowsAsync<LanmezaAuthException>(() => Service(messenger).Login());
		}

		[Fact]
		public async Task FriendsAreReadAndALifeIsSent()
		{
			Assert.Equal("bob", (await SignedIn("bob").GetProfile()).Photo);
			var alice = SignedIn("alice");

			var friends = await alice.GetFriends();
			var sent = await alice.SendRewardMessage((int)LanmezaMessageType.AskLife, "A life?", "img", "Send", "bob", "carol");

			Assert.Equal(new[] { "bob" }, friends.AppAddressBook.Keys);
			Assert.True(friends.AppAddressBook["bob"].Has);
			Assert.Equal((int)LanmezaStatus.SUCCESS, sent.Single(s => s.userId == "bob").status);
			Assert.Equal((int)LanmezaStatus.RECEIVER_NOT_REG, sent.Single(s => s.userId == "carol").status);
		}

		[Fact]
		public async Task ACallWithoutTokenIsAnAuthError()
		{
			await Assert.ThrowsAsync<LanmezaAuthException>(() => SignedIn(null).GetFriends());
		}
	}
}
