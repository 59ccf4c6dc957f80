/*
 * Groups a previous scoreboard with its next reset time and the current time.
 */
using System;
using BelviRen.Social.Network.Api.Game.Dto;

namespace BelviRen.Social.Services
{
    public class ScoreBoardModel
    {
        public PreviousScoreboard ScoreBoard;
        public DateTime NextResetTime;
        public DateTime CurrentTime;
    }
}
