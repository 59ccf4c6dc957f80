/*
 * JSON-mapped vertex whose bvCount key is required; u and v carry no IsRequired flag.
 */
using Pulse.Json;

namespace Pulse.Resource.SkinnedMesh
{
	public struct SkinnedMeshVertexDescription
	{
		[JsonMember("bvCount", IsRequired = true)]
		public int BoneVertexCount;

		[JsonMember("u")]
		public float U;

		[JsonMember("v")]
		public float V;
	}
}
