/*
 * Holds development switches in a static instance that Load replaces wholesale by deserializing
 * the stream's JSON. Fields absent from the JSON keep their initial values, so ForcePowerup stays
 * Booster.Type.Count.
 */
using BelviRen.Play.Boosters;
using Newtonsoft.Json;
using System.IO;

namespace BelviRen.Play
{
	internal class DebugParams
	{
        public static DebugParams Instance = new DebugParams();

		public bool GodMode;
		public bool DisableShooting;
		public bool DisableObstacleAppearance;
		public int ForceRocketLevel;
		public int ForceObstacleLevel;
        public bool ForceRivalsOnboarding;

        public Booster.Type ForcePowerup = Booster.Type.Count;

        public static void Load(Stream stream)
        {
            var reader = new StreamReader(stream);
            var content = reader.ReadToEnd();
            Instance = JsonConvert.DeserializeObject<DebugParams>(content);
        }
	}
}
