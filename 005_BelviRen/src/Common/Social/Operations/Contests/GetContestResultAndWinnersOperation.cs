/*
 * Fetches the result and winners of one contest and stores them in a shared contest-info holder.
 * The contest id is fixed at construction. InternalExecute runs the service call through the
 * FuncEx Make, Try and Do wrappers and then checks the wrapped response's Value before touching
 * the holder.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common.Contests;
using BelviRen.Network.Api.Contests.Dto;
using BelviRen.Network.Utils;
using BelviRen.Social.Operations;

namespace BelviRen.Common.Social.Operations.Contests {
    public class GetContestResultAndWinnersOperation : BaseAsyncOperation {
        private readonly ContestService _contestService;
        private readonly IContestsInfoHolder _contestsInfoHolder;

        private readonly long _contestId;

        public GetContestResultAndWinnersOperation(long contestId, IContestsInfoHolder contestsInfoHolder, ContestService contestService) {
            _contestsInfoHolder = contestsInfoHolder;
            _contestService = contestService;
            _contestId = contestId;
        }

        protected override async Task InternalExecute(CancellationToken token) {
            var response = await FuncEx.Do(FuncEx.Try<GetContestResultAndWinners, Exception>(FuncEx.Make<GetContestResultAndWinners>(GetContestResultAndWinners)));
            // Only a response carrying a non-null winners list replaces the holder's data. A null
            // Value or a null ContestWinners leaves whatever the holder already had.
            if (response.Value?.ContestWinners != null) {
                _contestsInfoHolder.ContestWinners = response.Value;
            }
        }

        /// <summary>
        /// Passed as a method group so FuncEx.Make receives a delegate, and the service request is
        /// issued only when that delegate is invoked.
        /// </summary>
        private Task<GetContestResultAndWinners> GetContestResultAndWinners() {
            return _contestService.GetContestResultAndWinners(_contestId);
        }
    }
}
