using System;
using Pulse.Json;
using Pulse.Scene;

namespace Pulse.Resource.SceneJson
{
	/// <summary>
	/// Представляет описание состояния.
	/// </summary>
    public class BaseStateResource
    {
		/// <summary>
		/// Тип состояния.
		/// </summary>
        [JsonMember("type")]
        public string Type;

		/// <summary>
		/// Имя состояния.
		/// </summary>
        [JsonMember("id")]
        public string Id;
        
		/// <summary>
		/// Ссылка на действие входа в состояние.
		/// </summary>
        [JsonMember("onEnter")]
        public int OnEnter;

        /// <summary>
        /// Конструктор состояния.
        /// </summary>
        public BaseStateResource()
        {
            // -1 marks "no enter action"; a zero default would point at the first action in the
            // scene's action array.
            OnEnter = -1;
        }

		/// <summary>
		/// Cсылки на дочерние действия.
		/// </summary>
        [JsonMember("children")]
        public int[] Children;
    }

	/// <summary>
	/// Представляет описание составного состояния.
	/// </summary>
    public class StateResource : BaseStateResource
    {
        /// <summary>
        /// Режим включения дочерних состояний.
        /// </summary>
        [JsonMember("mode")]
        public ChildMode ChildMode;

		/// <summary>
		/// Cсылки на переходы из состояния.
		/// </summary>
        [JsonMember("transitions")]
        public int[] Transitions;

		/// <summary>
		/// Ссылки на узлы, с которыми связан автомат состояний.
		/// </summary>
        [JsonMember("targets")]
        public int[] Targets;
    }

	/// <summary>
	/// Представляет описание конечного состояния.
	/// </summary>
    public class FinalStateResource : BaseStateResource
    {
	}
}
