/*
 * JSON-mapped sprite metadata whose required image key fills TextureName.
 */
using Pulse.Json;

namespace Pulse.Resource.Sprite
{
	public struct MetaInfo
	{
		[JsonMember("image", IsRequired = true)]
		public string TextureName;
	}
}
