/*
 * Forwards each contest operation to ContestsApiService through a thin async wrapper. Each method
 * builds a request from the caller's arguments plus the session token read from ISessionHolder at
 * that moment, awaits the API call with ConfigureAwait(false), and returns the result unchanged. A
 * token that changes after construction is picked up by the next call. The service keeps no state
 * of its own beyond the injected references.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Network.Api.Contests;
using BelviRen.Network.Api.Contests.Dto;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;

namespace BelviRen.Common.Contests
{
    public class ContestService
    {
        private readonly ContestsApiService _contestApi;
        /// <summary>
        /// Read on every request rather than copied in the constructor, so the current session
        /// token is sent each time.
        /// </summary>
        private readonly ISessionHolder _sessionHolder;
        private readonly IUserInfoHolder _userInfoHolder;

        /// <summary>
        /// The references are stored without null checks, so a null session holder only fails when
        /// a method first reads SessionToken.
        /// </summary>
        public ContestService(ContestsApiService contestApi, ISessionHolder sessionHolder, IUserInfoHolder userInfoHolder)
        {
            _contestApi = contestApi;
            _sessionHolder = sessionHolder;
            _userInfoHolder = userInfoHolder;
        }

        public async Task<ContestWinners> GetContestWinners(long contestId)
        {
            var request = new GetContestWinnersRequest { ContestId = contestId, Session = _sessionHolder.SessionToken };

            // With ConfigureAwait(false), code after the await does not resume on the caller's
            // synchronization context, so the returned task may complete on a pool thread.
            var result = await _contestApi.GetContestWinners(request).ConfigureAwait(false);

            return result;
        }

        public async Task<GetContestResultAndWinners> GetContestResultAndWinners(long contestId)
        {
            // Uses the same request type as GetContestWinners; only the API endpoint differs, and
            // that endpoint returns the contest result together with the winners.
            var request = new GetContestWinnersRequest { ContestId = contestId, Session = _sessionHolder.SessionToken };

            var result = await _contestApi.GetContestResultAndWinners(request).ConfigureAwait(false);

            return result;
        }

        public async Task<OpponentsAndPrize> GetOpponents(long contestId, int range)
        {
            // Range is forwarded exactly as given, with no bounds check in this method.
            var request = new GetOpponentsRequest {ContestId = contestId, Session = _sessionHolder.SessionToken, Range = range};

            var result = await _contestApi.GetOpponents(request).ConfigureAwait(false);
            return result;
        }

        public async Task<UserContestHistoryCollection> GetContestHistory()
        {
            // Takes no arguments, so the request carries only the session token.
            var request = new BaseRequest {Session = _sessionHolder.SessionToken};

            var result = await _contestApi.GetContestHistory(request).ConfigureAwait(false);

            return result;
        }

        public async Task<GetContestResultResponse> GetContestResult(long contestId)
        {
            var request = new GetContestResult {Session = _sessionHolder.SessionToken, ContestId = contestId};

            var result = await _contestApi.GetContestResult(request).ConfigureAwait(false);

            return result;
        }

        public async Task<ContestsSchedule> GetContestsSchedule()
        {
            var request = new BaseRequest {Session = _sessionHolder.SessionToken};

            var result = await _contestApi.GetContestsSchedule(request).ConfigureAwait(false);

            return result;
        }

        public async Task<DetailedContestInfoCollection> GetRunningContests()
        {
            var request = new BaseRequest {Session = _sessionHolder.SessionToken};

            var result = await _contestApi.GetRunningContests(request).ConfigureAwait(false);

            return result;
        }

        public async Task<GetRunningContestsByMachineResponse> GetRunningContestByMachine(long machineId)
        {
            var request = new GetRunningContestsByMachine { Session = _sessionHolder.SessionToken, MachineId = machineId };

            var result = await _contestApi.GetRunningContestByMachine(request).ConfigureAwait(false);

            return result;
        }

        public async Task<CollectPointsResponse> CollectPoints(long index, long count)
        {
            // Index and count are forwarded unvalidated; a negative or zero count reaches the API
            // as is.
            var request = new CollectPoints { Session = _sessionHolder.SessionToken, Index = index, Count = count };

            var result = await _contestApi.CollectPoints(request).ConfigureAwait(false);

            return result;
        }

        public async Task<OpponentsAndPrize> CollectPointsAndGetOpponents(long index, long count, long contestId, int range)
        {
            // Carries the fields of both CollectPoints and GetOpponentsRequest, so both operations
            // run in one API call and return the same OpponentsAndPrize shape as GetOpponents.
            var request = new CollectPointsAndGetOpponentsRequest
            {
                Session = _sessionHolder.SessionToken,
                Index = index,
                Count = count,
                ContestId = contestId,
                Range = range
            };

            var result = await _contestApi.CollectPointsAndGetOpponents(request).ConfigureAwait(false);

            return result;
        }
    }
}
