/*
 * Declares two contracts with the same signature: each sends a URL and asynchronously returns a
 * string, taking a second URL prefix that names where the reply is received.
 */
using System.Threading.Tasks;

namespace BelviRen.Lanmeza
{
    public interface IAppToAppCommunicator
    {
        Task<string> SendMessageAsync(string urlToSend, string urlPrefixToReceive);
    }

    public interface IAppToAppCommunicatorWindows
    {
        Task<string> SendMessageAsync(string urlToSend, string urlPrefixToReceive);
    }
}
