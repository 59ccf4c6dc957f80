/*
 * MaybeEx.Try around a FuncEx.Make delegate turns a NoInternetException into an empty Maybe, while
 * an InvalidOperationException still reaches the caller.
 */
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
		public async Task TryTurnsOnlyTheKnownFailuresIntoNothing()
		{
			var result = await MaybeEx.Try(FuncEx.Make<int>(() => throw new NoInternetException("offline")))();
			Assert.False(result.HasValue);

			await Assert.ThrowsAsync<InvalidOperationException>(() => MaybeEx.Try(FuncEx.Make<int>(() => throw new InvalidOperationException()))());
		}
	}
}
