/*
 * Race start payload: a game id plus optional contest and king coins values.
 */
namespace BelviRen.Social.Analytics.Models
{
    internal class RaceStartEventModel : ClientEventModel
    {
        public string GameId;
        public long? ContestId;
        public int? KingCoinsCollection;
    }
}
