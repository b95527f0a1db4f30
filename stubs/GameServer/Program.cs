// Stands in for the game's server: starts GameServer from the command line.
// Usage: dotnet run --project stubs/GameServer -- [httpPort=9090] [tcpPort=9091] [stateFile=player.json] [configFolder=config]
using System;
using System.IO;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		int httpPort = args.Length > 0 ? int.Parse(args[0]) : 9090;
		int tcpPort = args.Length > 1 ? int.Parse(args[1]) : 9091;
		string stateFile = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "player.json");
		GameServer server = new GameServer(httpPort, tcpPort, stateFile);
		server.ConfigFolder = args.Length > 3 ? args[3] : Path.Combine(AppContext.BaseDirectory, "config");
		server.Log = Console.WriteLine;
		server.Start();
		Console.WriteLine("gate http://127.0.0.1:" + server.HttpPort + "/api/get_server, game tcp 127.0.0.1:" + server.TcpPort + ", state " + stateFile + ", config files " + server.ConfigFolder);
		ManualResetEventSlim stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
		stop.Wait();
		server.Stop();
	}
}
