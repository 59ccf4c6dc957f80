using System;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Network.Utils;
using Xunit;

namespace BelviRen.Tests.Network
{
	public class FuncExTests
	{
		[Fact]
		public async Task WrapperGetsTheFactoryAndCanCallItAgain()
		{
			var calls = 0;
			var call = FuncEx.Make(() => ++calls < 2 ? throw new ServerException(new RequestError { Message = "E" }) : Task.FromResult(calls));
			Func<Func<Task<int>>, Task<int>> retryOnce = async f =>
			{
				try { return await f(); }
				catch (ServerException) { return await f(); }
			};

			Assert.Equal(0, calls);
			Assert.Equal(2, await FuncEx.Do(FuncEx.Wrap(call, retryOnce)));
		}

		[Fact]
		public async Task TryTurnsOnlyTheKnownFailuresIntoNothing()
		{
			var result = await MaybeEx.Try(FuncEx.Make<int>(() => throw new NoInternetException("offline")))();
			Assert.False(result.HasValue);

			await Assert.ThrowsAsync<InvalidOperationException>(() => MaybeEx.Try(FuncEx.Make<int>(() => throw new InvalidOperationException()))());
		}

		[Fact]
		public void DoMapsOnlyAPresentValue()
		{
			Assert.Equal(4, MaybeOperations.Do(MaybeOperations.AsMaybe(2), v => v * 2).Value);
			Assert.False(MaybeOperations.Do(MaybeOperations.GetNothing<int>(), v => v * 2).HasValue);
			Assert.True(MaybeOperations.AsMaybe<string>(null).HasValue);
		}
	}
}
