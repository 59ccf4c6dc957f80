// Stand-in for the game's server: an HTTP listener on this machine that hands each request to the
// API that serves its path: the messenger's web API (LanmezaApi) under /lanmeza/, and the game's
// server API (GameApi), which answers every path that no other API claims.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace BelviRen.Server
{
    public class GameServer
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Path prefix to the API that answers under it (path, body -> reply body); the longest
        /// matching prefix wins.
        /// </summary>
        private readonly Dictionary<string, Func<string, string, string>> _apis = new Dictionary<string, Func<string, string, string>>();

        private readonly GameApi _game;
        private Task _serving;

        public GameServer()
            : this(Path.Combine(AppContext.BaseDirectory, "gameserver.json"))
        {
        }

        public GameServer(string dataFile)
        {
            _game = new GameApi(File.ReadAllText(dataFile));
            _apis["/"] = _game.Answer;
            _apis["/lanmeza/"] = new LanmezaApi().Answer;
        }

        /// <summary>
        /// Listens on prefix, e.g. "http://127.0.0.1:8080/".
        /// </summary>
        public void Start(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            _serving = Serve();
        }

        /// <summary>
        /// Moves the server's clock on, as the given time passing would (a week's scoreboard ends).
        /// </summary>
        public void PassTime(TimeSpan time)
        {
            _game.Passed += time;
        }

        public void Stop()
        {
            _listener.Close();
            try
            {
                _serving.Wait();
            }
            catch (AggregateException)
            {
            }
        }

        /// <summary>
        /// Requests are answered one at a time, so the APIs' state needs no lock.
        /// </summary>
        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                var path = context.Request.Url.AbsolutePath;
                var api = _apis.Where(a => path.StartsWith(a.Key, StringComparison.Ordinal)).OrderByDescending(a => a.Key.Length).First().Value;
                byte[] reply;
                try
                {
                    reply = Encoding.UTF8.GetBytes(api(path, body));
                }
                catch (Exception ex)
                {
                    // A request that the API cannot read is answered as a failure of the server.
                    Console.WriteLine(path + ": " + ex.Message);
                    context.Response.StatusCode = 500;
                    reply = new byte[0];
                }
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }
    }
}
