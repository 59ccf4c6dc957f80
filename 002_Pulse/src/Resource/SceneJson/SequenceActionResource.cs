using Pulse.Json;

namespace Pulse.Resource.SceneJson
{
	/// <summary>
	/// Представляет описание цепочки действий.
	/// </summary>
    public class SequenceActionResource : BaseActionResource
    {
		/// <summary>
		/// Cсылки на дочерние действия.
		/// </summary>
        [JsonMember("actions")]
        public int[] Actions;
    }
}
