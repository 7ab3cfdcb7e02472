// Console start of the server stand-in: StandInServer [port] [dataDir]; prints the base URL.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace StandInServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 0;
            var server = new Server();
            Console.WriteLine(server.Start(args.Length > 1 ? args[1] : null, port));
            var stop = new ManualResetEventSlim();
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
            using var intr = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
            stop.Wait();
            server.Stop();
        }
    }
}
