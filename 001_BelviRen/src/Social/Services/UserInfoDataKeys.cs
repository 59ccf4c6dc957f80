/*
 * Holds three key strings for vehicle high-score data; the fields are static but not readonly.
 */
namespace BelviRen.Social.Services
{
    public static class UserInfoDataKeys
    {
        public static string VehicleWonHighScore = "vehicleWonHighScore";
        public static string VehicleWonHighScoreShieldLevel = "vehicleWonHighScoreShieldLevel";
        public static string VehicleWonHighScoreMachineGun = "vehicleWonHighScoreMachineGun";
    }
}
