/*
 * Points NetworkConfig at a free loopback port with stage "test", then answers
 * GameApiService.GetState from an HttpListener four times in turn. A success reply is unwrapped
 * from "data", an error object becomes a ServerException, an HTTP 502 becomes a ServerException
 * carrying that code, and a non-JSON body becomes a ParseException.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Social.Network.Api.Common.Dto;
using Xunit;

namespace BelviRen.Tests.Network
{
	/// <summary>
	/// The test sets NetworkConfig's static address, so it runs in the collection that keeps such
	/// tests apart.
	/// </summary>
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class BaseApiServiceTests
	{
		[Fact]
		public async Task ReplyIsUnwrappedOrTurnedIntoTheExceptionForIt()
		{
			var port = PassThroughFacade.FreePort();
			Environment.SetEnvironmentVariable(NetworkConfig.ServerAddressVariable, "http://127.0.0.1:" + port);
			NetworkConfig.SetStage("test");
			var facade = new PassThroughFacade();
			var service = new GameApiService(facade, new JsonSerializer(), facade, new BelviRen.Network.Http.RequestSettings());
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();

				// The answer is started before the call, so the listener is waiting for exactly
				// that one request.
				var reply = Answer(listener, 200, "{\"data\":{\"deviceUid\":\"d1\"}}");
				var state = await service.GetState(new BaseRequest { Session = "s" });
				Assert.Equal("/test/game/getState", await reply);
				Assert.Equal("d1", state.DeviceUid);

				reply = Answer(listener, 200, "{\"error\":{\"code\":3,\"message\":\"E_SESSION_EXPIRED\"}}");
				var error = await Assert.ThrowsAsync<ServerException>(() => service.GetState(new BaseRequest()));
				Assert.Equal("E_SESSION_EXPIRED", error.Error.Message);

				reply = Answer(listener, 502, "");
				// With an empty body, the HTTP status 502 is what ends up in Error.Code.
				Assert.Equal(502, (await Assert.ThrowsAsync<ServerException>(() => service.GetState(new BaseRequest()))).Error.Code);

				reply = Answer(listener, 200, "<html>");
				await Assert.ThrowsAsync<ParseException>(() => service.GetState(new BaseRequest()));
			}
		}

		/// <summary>
		/// Returns the request path, so the test can check that the call went to
		/// /test/game/getState.
		/// </summary>
		private static async Task<string> Answer(HttpListener listener, int status, string body)
		{
			var context = await listener.GetContextAsync();
			var bytes = Encoding.UTF8.GetBytes(body);
			context.Response.StatusCode = status;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
			return context.Request.Url.AbsolutePath;
		}
	}
}
