// Stand-in for the game's server: starts GameServer on the address in BELVIREN_SERVER_URL (default
// NetworkConfig's, on 127.0.0.1) and serves until Ctrl+C.
using System;
using System.Threading;
using BelviRen.Network;

namespace BelviRen.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var address = Environment.GetEnvironmentVariable(NetworkConfig.ServerAddressVariable) ?? NetworkConfig.DefaultServerAddress;
            var server = new GameServer();
            server.Start(address.TrimEnd('/') + "/");
            Console.WriteLine("Game server stand-in listening on " + address + "; Ctrl+C stops it.");

            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.Wait();
            server.Stop();
        }
    }
}
