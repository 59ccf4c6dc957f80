/*
 * Opens the store page through the store service; the async method awaits nothing.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations
{
	public class RateUsOperation : BaseAsyncOperation
	{
		private readonly IStore _store;

		public RateUsOperation(IStore store)
		{
			_store = store;
		}

		protected async override Task InternalExecute(CancellationToken token)
		{
			_store.OpenMe();
		}
	}
}
