// Stand-in for the licence server: `LicenseServer.exe [port]` serves on 127.0.0.1 (default 5080) until stopped (Ctrl+C).
using System;
using System.Threading;

namespace LicenseServer
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using (var server = new LicenseServer(port))
            {
                server.Start();
                Console.WriteLine($"Licence server stand-in on {server.Url}, refusing everything. Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
