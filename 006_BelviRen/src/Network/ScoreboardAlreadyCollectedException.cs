namespace BelviRen.Network
{
    /// <summary>
    /// The scoreboard prize was already collected (E_SCOREBOARD_ALREADY_COLLECTED).
    /// </summary>
    public class ScoreboardAlreadyCollectedException : BaseApiException
    {
        public ScoreboardAlreadyCollectedException(ServerException ex)
            : base(ex)
        {
        }
    }
}
