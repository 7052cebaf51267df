// Stand-in for the game's own server: command line start (--data DIR --port N), not the real service.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string data = "server-data";
			int port = 8080;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--data") data = args[i + 1];
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
			}
			new Server().Start(data, port);
			Console.WriteLine("Game server on http://127.0.0.1:" + port + "/ data " + System.IO.Path.GetFullPath(data));
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
