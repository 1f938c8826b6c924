// Start of the licence server stand-in (see LicenceServer.cs): dotnet run --project stubs/LicenceServer [-- http://127.0.0.1:5081/]
using System;
using System.Threading;

namespace LicenceServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5081/";
            using (new LicenceServer(prefix))
            {
                Console.WriteLine("licence server stand-in (always refuses) on " + prefix);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
