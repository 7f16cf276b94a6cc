// Stand-in of the game's server: run on its own with the port as the first argument (0 or none:
// a free one); it serves until the process is killed.
using System;
using System.Threading;

namespace GameServerStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			GameServer server = GameServer.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
			Console.WriteLine("[GameServer] listening on 127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
