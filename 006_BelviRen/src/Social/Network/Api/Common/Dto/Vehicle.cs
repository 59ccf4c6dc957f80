/*
 * Vehicle record of three ints. None of them is nullable, so any missing key leaves its field at
 * 0.
 */
using Newtonsoft.Json;

namespace BelviRen.Social.Network.Api.Common.Dto
{
    public class Vehicle
    {
        [JsonProperty("id")]
        public int Id;

        [JsonProperty("machineGun")]
        public int MachineGun;

        [JsonProperty("shieldLevel")]
        public int ShieldLevel;
    }
}
