using System;
using Pulse.Json;

namespace Pulse.Resource.SceneJson
{
	/// <summary>
	/// Представляет описание перехода.
	/// </summary>
    public class BaseTransitionResource
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public BaseTransitionResource()
        {
            // -1 marks a transition with no action; an int field would otherwise default to 0, the
            // index of the first action.
            Action = -1;
        }

		/// <summary>
		/// Тип перехода.
		/// </summary>
        [JsonMember("type")]
        public string Type;

		/// <summary>
		/// Имя перехода.
		/// </summary>
        [JsonMember("id")]
        public string Id;

		/// <summary>
		/// Ссылка на действие перехода.
		/// </summary>
        [JsonMember("action")]
        public int Action;
    }

	/// <summary>
	/// Представляет описание правила-перехода.
	/// </summary>
    public class RuleTransitionResource : BaseTransitionResource
    {
		/// <summary>
		/// Ссылка на связанное правило.
		/// </summary>
        [JsonMember("rule")]
        public int Rule;
    }
}
