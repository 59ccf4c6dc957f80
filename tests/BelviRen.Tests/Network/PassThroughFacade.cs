using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using BelviRen.Network;

namespace BelviRen.Tests.Network
{
	/// <summary>
	/// The HTTP client factory and exception handler facade that the tests hand to 006's services:
	/// the handlers pass every call through unchanged.
	/// </summary>
	public class PassThroughFacade : IHttpClientFactory, IExceptionHandlerFacade
	{
		/// <summary>
		/// The tests that set NetworkConfig's static addresses run one at a time in this collection.
		/// </summary>
		public const string NetworkConfigCollection = "NetworkConfig";

		private static BelviRen.Server.GameServer _server;
		private static string _address;

		/// <summary>
		/// The game server's stand-in on a free port of this machine, started once for the test
		/// run, with NetworkConfig pointed at it.
		/// </summary>
		public static BelviRen.Server.GameServer StartServer()
		{
			if (_server == null)
			{
				_server = new BelviRen.Server.GameServer();
				_address = "http://127.0.0.1:" + FreePort();
				_server.Start(_address + "/");
			}
			Environment.SetEnvironmentVariable(NetworkConfig.ServerAddressVariable, _address);
			NetworkConfig.SetStage("test");
			return _server;
		}

		public static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public HttpClient CreateHttpClient() => new HttpClient();

		public Task<TResponse> ServerError<TRequest, TResponse>(Func<TRequest, Task<TResponse>> taskFactory, TRequest request) => taskFactory(request);
		public Task<TResponse> SesionExpired<TRequest, TResponse>(Func<TRequest, Task<TResponse>> taskFactory, TRequest request) => taskFactory(request);
		public Task<TResponse> SocialNotAuthorized<TResponse>(Func<Task<TResponse>> taskFactory) => taskFactory();
		public Task<TResponse> NoInternet<TResponse>(Func<Task<TResponse>> taskFactory) => taskFactory();
		public Task<TResponse> RetryWhenNoInternet<TResponse>(Func<Task<TResponse>> taskFactory) => taskFactory();
		public Task<TResponse> RetryWhenServerError<TResponse>(Func<Task<TResponse>> taskFactory) => taskFactory();
		public Task<TResponse> ParseResponseError<TResponse>(Func<Task<TResponse>> taskFactory) => taskFactory();
		public Task<TResponse> RetryWhenAuthError<TResponse>(Func<Task<TResponse>> taskFactory, int triesRemaining) => taskFactory();
	}
}
