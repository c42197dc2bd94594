// Stand-in for the servers the app talks to: starts them on 127.0.0.1 (arguments: [port] [data file]).
using System;
using System.IO;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "partner.xml");
            var standIn = StandIn.Start(port, dataFile);
            Console.WriteLine("Servers: listening on http://127.0.0.1:" + standIn.Port + " with " + Path.GetFullPath(dataFile));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
