/*
 * Extends ISerializer with stream input and string output, including a camel-case variant.
 */
using System.IO;

namespace BelviRen.Network
{
	public interface IJsonSerializer : ISerializer
	{
		T Deserialize<T>(Stream stream);
		string Serialize(object dto);
	    string SerializeWithCamelCase(object dto);
	}
}
