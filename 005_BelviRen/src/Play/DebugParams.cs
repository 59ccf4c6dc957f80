/*
 * Debug switches held in one static instance. Load reads the whole stream as JSON and replaces
 * Instance with the deserialised object. Since Json.NET builds it through the default constructor,
 * any value missing from the JSON keeps its field initialiser default.
 */
using System.IO;
using Newtonsoft.Json;
using BelviRen.Play.Boosters;

namespace BelviRen.Play
{
    class DebugParams
    {
        public static DebugParams Instance = new DebugParams();

        public bool GodMode = false;
        public bool DisableShooting = false;
        public bool DisableObstacleAppearance = false;
        public int ForceRocketLevel;
        public int ForceObstacleLevel;
        public Booster.Type ForcePowerup = Booster.Type.Count;
        public bool ForceRivalsOnboarding = false;

        public static void Load(Stream stream)
        {
            StreamReader reader = new StreamReader(stream);
            string json = reader.ReadToEnd();
            Instance = JsonConvert.DeserializeObject<DebugParams>(json);
        }
    }
}
