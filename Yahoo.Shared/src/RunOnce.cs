using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Yahoo.Shared
{
	/// <summary>
	/// Runs one instance of an application. A later start hands its request ("show" or
	/// "shutdown") to the running instance over a loopback socket and returns.
	/// </summary>
	public static class RunOnce
	{
		public const string ShowMessage = "show";
		public const string ShutdownMessage = "shutdown";

		/// <summary>
		/// Runs runApp on the calling thread unless an instance of appName already runs; then that
		/// instance is asked to show itself (unless noSocket). While runApp runs, messages from
		/// later starts call showRunningApp or shutdownRunningApp on the application's dispatcher.
		/// </summary>
		public static void StartApplication(string appName, bool singleInstance, bool noSocket,
			ZeroArgDelegate runApp, ZeroArgDelegate showRunningApp, ZeroArgDelegate shutdownRunningApp)
		{
			bool createdNew;
			using (Mutex mutex = new Mutex(true, appName, out createdNew)) {
				if (singleInstance) {
					// A named mutex is local to the process under Mono, so an instance that answers
					// on the port counts as running too.
					bool answered = !noSocket && SendMessage(appName, ShowMessage);
					if (answered || !createdNew) {
						return;
					}
				}

				SocketListener listener = null;
				if (!noSocket) {
					listener = new SocketListener(IPAddress.Loopback.ToString(), GetPort(appName));
					listener.NewDataAvailable += delegate(object sender, NewDataEventArgs e) {
						HandleMessage(e.Data, showRunningApp, shutdownRunningApp);
					};
					listener.Start();
				}

				try {
					runApp();
				}
				finally {
					if (listener != null) {
						listener.Stop();
					}
					if (createdNew) {
						mutex.ReleaseMutex();
					}
				}
			}
		}

		/// <summary>
		/// Asks a running instance of appName to shut down; does nothing when none answers.
		/// </summary>
		public static void KillAppIfRunning(string appName)
		{
			SendMessage(appName, ShutdownMessage);
		}

		/// <summary>
		/// The loopback port of appName: an FNV-1a hash of the name mapped into the dynamic port
		/// range 49152-65535, the same in every process (string.GetHashCode is not).
		/// </summary>
		internal static int GetPort(string appName)
		{
			uint hash = 2166136261;
			foreach (char c in appName) {
				hash = (hash ^ c) * 16777619;
			}
			return 49152 + (int)(hash % 16384);
		}

		/// <summary>
		/// The data is ASCII text padded with zeros to the listener's buffer size.
		/// </summary>
		internal static void HandleMessage(byte[] data, ZeroArgDelegate showRunningApp, ZeroArgDelegate shutdownRunningApp)
		{
			string message = Encoding.ASCII.GetString(data);
			int end = message.IndexOf('\0');
			if (end >= 0) {
				message = message.Substring(0, end);
			}
			switch (message.Trim()) {
				case ShowMessage:
					showRunningApp();
					break;
				case ShutdownMessage:
					shutdownRunningApp();
					break;
			}
		}

		/// <summary>
		/// Returns false when nothing listens on appName's port.
		/// </summary>
		private static bool SendMessage(string appName, string message)
		{
			try {
				using (TcpClient client = new TcpClient()) {
					client.Connect(IPAddress.Loopback, GetPort(appName));
					byte[] data = Encoding.ASCII.GetBytes(message);
					client.GetStream().Write(data, 0, data.Length);
				}
				return true;
			}
			catch (SocketException) {
				return false;
			}
		}
	}
}
