using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Lanmeza;
using BelviRen.Network;
using BelviRen.Network.Http;
using BelviRen.Social.Lanmeza;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Operations;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Lanmeza
{
	/// <summary>
	/// The messenger build's exception handler facade: the server's errors that the messenger's
	/// login tells apart, and the login run again when the messenger refuses its token.
	/// </summary>
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class ExceptionHandlerFacadeTests : IOperationExecutor, ISilentCrashTracker
	{
		private readonly List<Type> _started = new List<Type>();
		private readonly List<Exception> _tracked = new List<Exception>();
		private readonly ExceptionHandlerFacade _facade;

		public ExceptionHandlerFacadeTests()
		{
			var knownErrors = new Dictionary<string, Type> { { "E_DIFFERENT_SOCIAL_ID", typeof(DifferentSocialIdException) } };
			_facade = new ExceptionHandlerFacade(knownErrors, null, null, null, this, this);
		}

		public Task StartOperation<T>(params object[] pars) where T : IAsyncOperation
		{
			_started.Add(typeof(T));
			return Task.CompletedTask;
		}

		public Task<R> StartOperation<T, R>(params object[] pars) where T : IAsyncOperationWithResult<R> => throw new NotSupportedException();
		public T InitOperation<T>(params object[] pars) where T : IAsyncOperation => throw new NotSupportedException();
		public void TrackException(Exception e) => _tracked.Add(e);

		[Fact]
		public async Task AMessengerUserOfAnotherProfileIsADifferentSocialId()
		{
			var server = PassThroughFacade.StartServer();
			try
			{
				var api = new AuthorizationApiService(new PassThroughFacade(), new JsonSerializer(), _facade, new RequestSettings());
				var social = new SocialAuthorizationInfo { SocialNetwork = "lanmeza", SocialToken = "alice" };
				foreach (var device in new[] { "device-1", "device-2" })
				{
					var session = (await api.Authorize(new AuthorizeRequest { DeviceInfo = new DeviceAuthorizationInfo { UniqueDeviceId = device } })).Session;
					var tie = api.UpdateSocialAuthorization(new UpdateSocialAuthorizationRequest { Session = session, SocialInfo = social });
					if (device == "device-1")
						await tie;
					else
						await Assert.ThrowsAsync<DifferentSocialIdException>(() => tie);
				}
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public async Task ARefusedTokenIsRetriedAfterTheMessengersLogin()
		{
			var calls = 0;
			Func<Task<string>> friends = () => ++calls == 1 ? throw new LanmezaAuthException("refused") : Task.FromResult("friends");
			Func<Task<string>> refused = () => throw new LanmezaAuthException("refused");

			Assert.Equal("friends", await _facade.RetryWhenAuthError(friends, 2));
			Assert.Equal(new[] { typeof(LanmezaLoginOperation) }, _started);

			await Assert.ThrowsAsync<LanmezaAuthException>(() => _facade.RetryWhenAuthError(refused, 2));
			Assert.Equal(2, _started.Count);
			Assert.Single(_tracked);
		}
	}
}
