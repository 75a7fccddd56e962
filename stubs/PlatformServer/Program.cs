// Stands in for the game's platform server: runs PlatformServer over www/ beside the program until Ctrl+C.
using System;
using System.IO;

static class Program
{
	// args: [port]
	static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : PlatformServer.DefaultPort;
		PlatformServer server = new PlatformServer(Path.Combine(AppContext.BaseDirectory, "www"));
		server.Start(port);
		Console.WriteLine("platform server on http://127.0.0.1:{0}/, www: {1}", server.Port, server.WwwRoot);

		server.WaitForShutdown();
		server.Stop();
	}
}
