// Stand-in for the messenger network's servers: a small loopback server that the BralaNex engine signs in to.
using System;
using System.IO;
using System.Threading;

namespace MessengerServer
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 5101;
			string accounts = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.txt");
			Server server = new Server(port, accounts);
			server.Start();
			Console.WriteLine("MessengerServer listening on loopback port " + server.Port + " with accounts from " + accounts);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
