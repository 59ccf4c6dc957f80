/*
 * Asks the contest service for the contest schedule and builds a NextContestInfo from the first
 * schedule entry, the device's current UTC time and the server's reported CurrentTime. A missing
 * response value or a null schedule list makes the operation return null instead.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Common.Contests;
using BelviRen.Network.Api.Contests.Dto;
using BelviRen.Network.Utils;

namespace BelviRen.Social.Operations.Contests {
    public class GetContestsScheduleOperation : BaseAsyncOperation<NextContestInfo> {
        private readonly ContestService _contestsService;

        public GetContestsScheduleOperation(ContestService contestsService) {
            _contestsService = contestsService;
        }

        protected override async Task<NextContestInfo> InternalExecuteWithResult(CancellationToken token) {
            // ConfigureAwait(false) lets the rest of the method continue off the caller's context,
            // and nothing after it depends on that context.
            var response = await FuncEx.Do(FuncEx.Try<ContestsSchedule, Exception>(FuncEx.Make<ContestsSchedule>(GetContestsSchedule))).ConfigureAwait(false);
            if (response.Value?.Schedules != null) {
                // An empty but non-null list gives a null entry, which is still wrapped in a
                // NextContestInfo rather than returning null.
                var contestsSchedule = response.Value.Schedules.FirstOrDefault();
                var nextContestInfo = new NextContestInfo(DateTime.UtcNow, response.Value.CurrentTime, contestsSchedule);
                return nextContestInfo;
            } else {
                return null;
            }
        }

        private Task<ContestsSchedule> GetContestsSchedule() {
            return _contestsService.GetContestsSchedule();
        }
    }
}
