/*
 * JSON-mapped bone vertex; the boneIndex and weight keys are required, while x and y carry no
 * IsRequired flag.
 */
using Pulse.Json;

namespace Pulse.Resource.SkinnedMesh
{
	public struct BoneVertexDescription
	{
		[JsonMember("x")]
		public float X;

		[JsonMember("y")]
		public float Y;

		[JsonMember("boneIndex", IsRequired = true)]
		public int BoneIndex;

		[JsonMember("weight", IsRequired = true)]
		public float Weight;
	}
}
