using Pulse.Json;

namespace Pulse.Resource.SceneJson
{
	/// <summary>
	/// Представляет описание сигнального события.
	/// </summary>
    public class SignalEventResource
    {
		/// <summary>
		/// Cсылка на цель события.
		/// </summary>
        [JsonMember("target")]
        public int EventTarget;

		/// <summary>
		/// Cсылка на источник сигнала.
		/// </summary>
        [JsonMember("source")]
        public int SignalSource;

		/// <summary>
		/// Cсылка на состояние источника сигнала.
		/// </summary>
        [JsonMember("sourceState")]
        public string SignalSourceState;

		/// <summary>
		/// Имя сигнала.
		/// </summary>
        [JsonMember("signal")]
        public string SignalName;
    }
}
