/*
 * Two tests. The first uses the app's AuthorizationApiService against the test server: a social
 * token already linked to one session's profile must throw DifferentSocialIdException when another
 * device's session links it. The second drives ExceptionHandlerFacade.RetryWhenAuthError, with the
 * class acting as both IOperationExecutor and ISilentCrashTracker, so every started operation type
 * and every tracked exception is recorded for the assertions.
 */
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
using BelviRen.Tests.Android;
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
			// Only the executor and the crash tracker are real here. The dictionary is empty and
			// the other three arguments are null.
			_facade = new ExceptionHandlerFacade(new Dictionary<string, Type>(), null, null, null, this, this);
		}

		/// <summary>
		/// Records the operation type and completes at once, so a retry goes on without a real
		/// messenger login.
		/// </summary>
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
			using (var app = new App())
			{
				var api = app.Bootstrapper.Resolve<AuthorizationApiService>();
				var social = new SocialAuthorizationInfo { SocialNetwork = "lanmeza", SocialToken = "alice" };
				await api.UpdateSocialAuthorization(new UpdateSocialAuthorizationRequest { Session = app.Session, SocialInfo = social });

				// A new device id authorizes a second, separate session, which then tries to claim
				// the same "alice" token.
				var other = (await api.Authorize(new AuthorizeRequest { DeviceInfo = new DeviceAuthorizationInfo { UniqueDeviceId = "another device" } })).Session;
				await Assert.ThrowsAsync<DifferentSocialIdException>(() => api.UpdateSocialAuthorization(new UpdateSocialAuthorizationRequest { Session = other, SocialInfo = social }));
			}
		}

		[Fact]
		public async Task ARefusedTokenIsRetriedAfterTheMessengersLogin()
		{
			var calls = 0;
			// Fails with a refused token only on the first call and succeeds after that, counting
			// calls in the captured variable.
			Func<Task<string>> friends = () => ++calls == 1 ? throw new LanmezaAuthException("refused") : Task.FromResult("friends");
			Func<Task<string>> refused = () => throw new LanmezaAuthException("refused");

			// With 2 tries, the first refusal starts one LanmezaLoginOperation and the second call
			// returns "friends".
			Assert.Equal("friends", await _facade.RetryWhenAuthError(friends, 2));
			Assert.Equal(new[] { typeof(LanmezaLoginOperation) }, _started);

			// A token that is always refused starts one more login, for two in total, then the
			// exception reaches the caller and exactly one exception is tracked.
			await Assert.ThrowsAsync<LanmezaAuthException>(() => _facade.RetryWhenAuthError(refused, 2));
			Assert.Equal(2, _started.Count);
			Assert.Single(_tracked);
		}
	}
}
