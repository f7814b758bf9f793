// Stand-in for the RaldaVio backend (identity, import/content, OpenSea, Solana), which is not available here.
using System;

namespace RaldaVio.Server
{
    public static class Program
    {
        /// <summary>Starts the backend stand-in on the port given as the first argument (default 5000) until Enter or end of input.</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5000;
            using (var server = BackendServer.Start(port))
            {
                Console.WriteLine(server.BaseUrl);
                Console.ReadLine();
            }
        }
    }
}
