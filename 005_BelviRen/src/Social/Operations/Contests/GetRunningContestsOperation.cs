/*
 * Fetches the running contests and wraps the first one, stamped with the current UTC time, as a
 * RunningContestInfo. It returns null when no usable result comes back.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common.Contests;
using BelviRen.Network.Api.Contests.Dto;
using BelviRen.Network.Utils;

namespace BelviRen.Social.Operations.Contests
{
    public class GetRunningContestsOperation : BaseAsyncOperation<RunningContestInfo>
    {
        private readonly IContestsInfoHolder _contestsInfoHolder;
        private readonly ContestService _contestsService;

        public GetRunningContestsOperation(IContestsInfoHolder contestsInfoHolder, ContestService contestsService)
        {
            _contestsInfoHolder = contestsInfoHolder;
            _contestsService = contestsService;
        }

        protected override async Task<RunningContestInfo> InternalExecuteWithResult(CancellationToken token)
        {
            // The pattern matches only when the awaited result is a Maybe whose Value and
            // Value.Items are both non-null. An empty Items list still yields an info whose
            // contest is null.
            return await FuncEx.Do(FuncEx.Try<DetailedContestInfoCollection, Exception>(FuncEx.Make<DetailedContestInfoCollection>(Receive)))
                .ConfigureAwait(false) is Maybe<DetailedContestInfoCollection> { Value: { Items: { } } } response
                    ? new RunningContestInfo(DateTime.UtcNow, response.Value.Items.FirstOrDefault())
                    : null;
        }

        /// <summary>
        /// Passed as a method group to FuncEx.Make, so the contest request runs inside the FuncEx
        /// wrapper.
        /// </summary>
        Task<DetailedContestInfoCollection> Receive() => _contestsService.GetRunningContests();
    }
}
