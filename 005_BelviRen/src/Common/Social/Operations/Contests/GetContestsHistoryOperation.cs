/*
 * When the contests client property is on, fetches the user's contest history. If any contest in
 * it is unrewarded, it runs a follow-up operation for the last such contest. The operation
 * executor creates that follow-up from the contest id, and this operation awaits it, so the
 * follow-up finishes before this one completes.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common.Contests;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Social.Operations;
using BelviRen.Network.Api.Contests;
using BelviRen.Network.Api.Contests.Dto;

namespace BelviRen.Common.Social.Operations.Contests
{
    public class GetContestsHistoryOperation : BaseAsyncOperation
    {
        readonly ContestService _contestService;
        readonly IContestsInfoHolder _contestsInfoHolder;
        readonly IOperationExecutor _operationExecutor;
        readonly IClientProperties _clientProperties;

        public GetContestsHistoryOperation(IContestsInfoHolder contestsInfoHolder, ContestService contestService, IOperationExecutor operationExecutor, IClientProperties clientProperties)
        {
            _contestsInfoHolder = contestsInfoHolder;
            _contestService = contestService;
            _operationExecutor = operationExecutor;
            _clientProperties = clientProperties;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            // Passes false as the default for isContestsEnabled, so the operation does nothing
            // unless the property yields true.
            if (_clientProperties.Get("isContestsEnabled", false))
            {
                // The fetch is wrapped in FuncEx.Try, and its result exposes Value. The null
                // checks below treat a missing Value or a missing Items list as no history.
                var history = await FuncEx.Do(
                    FuncEx.Try<UserContestHistoryCollection, Exception>
                    (
                        FuncEx.Make(() => _contestService.GetContestHistory())
                    ));

                if (history.Value != null && history.Value.Items != null)
                {
                    // LastOrDefault takes the latest match in list order. For example, with [A
                    // rewarded, B unrewarded, C unrewarded] it picks C, and it gives null when
                    // every item is rewarded.
                    var lastCompletedUnrewardedContest =
                        history.Value.Items.LastOrDefault(i => !i.Rewarded);

                    if (lastCompletedUnrewardedContest != null)
                    {
                        var operation =
                            _operationExecutor
                                .InitOperation<GetContestResultAndWinnersOperation>(
                                    lastCompletedUnrewardedContest.ContestId);

                        await operation.Execute();
                    }
                }
            }
        }
    }
}
