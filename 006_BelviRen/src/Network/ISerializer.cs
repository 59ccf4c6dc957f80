/*
 * Turns strings into typed objects and objects into HttpContent.
 */
using System.Net.Http;

namespace BelviRen.Network
{
	public interface ISerializer
	{
		T Deserialize<T>(string strData);

		HttpContent SerializeContent(object dto);
	}
}
