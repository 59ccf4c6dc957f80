using System;
using Pulse.Json;

namespace Pulse.Resource.SceneJson
{
	/// <summary>
	/// Представляет описание модифицирующего действия.
	/// </summary>
    public class TimedActionResource : BaseActionResource
    {
		/// <summary>
		/// Длительность действия.
		/// </summary>
        [JsonMember("duration")]
        public int Duration;

		/// <summary>
		/// Количество исполнений.
		/// </summary>
        [JsonMember("iterations")]
        public int Iterations;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public TimedActionResource()
        {
            // One iteration by default, so a description without "iterations" runs its action once
            // instead of zero times.
            Iterations = 1;
        }

		/// <summary>
		/// Ссылка на модифицируемое действие.
		/// </summary>
        [JsonMember("action")]
        public int Action;
    }
}
