/*
 * Keeps contest opponents data current during a race. While a running contest exists, Update sends
 * a GetOpponentsOperation with the coins collected so far, first on the first call and then once
 * per configured period, and EndRace sends one at once. The first InitialSetCompleted notification
 * seeds RaceStats with the contest id and starting score, and then the handler unsubscribes
 * itself.
 */
using System;
using BelviRen.Social.Operations.Contests;
using BelviRen.Play.Configs;
using BelviRen.Play;
using Pulse;
using BelviRen.Social.Operations;
using BelviRen.Network.Api.Contests.Dto;
using BelviRen.Social;
using BelviRen.Utils;

namespace BelviRen.Common.Contests
{
    class ContestsSystem
    {
        private readonly IContestsInfoHolder _contestsInfoHolder;
        private readonly ContestsConfig _contestsConfig;
        private readonly IOperationExecutor _operationExecutor;
        private readonly RaceStats _raceStats;

        /// <summary>
        /// Game time of the last periodic request; it stays null until the first one, so the first
        /// Update with a running contest sends at once.
        /// </summary>
        private GameTime _contestGetOpponentsCollected;

        public ContestsSystem(IOperationExecutor operationExecutor, IContestsInfoHolder contestsInfoHolder, ContestsConfig contestsConfig, RaceStats raceStats)
        {
            _contestsInfoHolder = contestsInfoHolder;
            _contestsConfig = contestsConfig;
            _operationExecutor = operationExecutor;
            _raceStats = raceStats;

            contestsInfoHolder.InitialSetСompleted += OnInitialSetCompleted;
        }

        public void OnInitialSetCompleted(long? contestId, int score)
        {
            _raceStats.ContestId = contestId;
            _raceStats.KingCollectedCoins += score;
            // Unsubscribing here means the score is added only once.
            _contestsInfoHolder.InitialSetСompleted -= OnInitialSetCompleted;
        }

        public void Update(GameTime time)
        {
            var info = _contestsInfoHolder.RunningContestInfo;
            if (info != null)
            {
                if (_contestGetOpponentsCollected == null || IsHighTimeOpponentsUpdate(time))
                {
                    _contestGetOpponentsCollected = time;

                    SendOpponentsRequest();
                }
            }
        }

        /// <summary>
        /// Does not reset the period timer, so the next periodic request is still timed from the
        /// last Update send.
        /// </summary>
        public void EndRace()
        {
            SendOpponentsRequest();
        }

        private void SendOpponentsRequest()
        {
            var score = _raceStats.KingCollectedCoins;
            _operationExecutor.StartOperation<GetOpponentsOperation>(score);
        }

        private bool IsHighTimeOpponentsUpdate(GameTime time)
        {
            return IsHighTimeAction(time, _contestGetOpponentsCollected.TotalTime, _contestsConfig.ContestGetOpponentsPeriod);
        }

        private bool IsHighTimeAction(GameTime timeNow, TimeSpan timePrev, int configTime)
        {
            // The comparison is strict: with a period of 30, a gap of 31 seconds sends and a gap
            // of exactly 30 does not.
            return (timeNow.TotalTime - timePrev).TotalSeconds > configTime;
        }
    }
}
