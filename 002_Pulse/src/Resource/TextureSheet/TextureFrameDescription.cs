/*
 * JSON-mapped frame: the required name key fills TextureName, while sourceRect carries no
 * IsRequired flag.
 */
using Pulse.Json;
using Pulse.Resource.CommonJson;

namespace Pulse.Resource.TextureSheet
{
	public struct TextureFrameDescription
	{
		[JsonMember("name", IsRequired = true)]
		public string TextureName;

		[JsonMember("sourceRect")]
		public RectangleDescription SourceRect;
	}
}
