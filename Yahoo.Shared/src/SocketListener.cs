using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Yahoo.Shared
{
	/// <summary>
	/// Provides a threaded TCP socket server
	/// </summary>
	public class SocketListener
	{
		#region Members
		/// <summary>
		/// This is the size of each client's receive buffer. A connection is read until it closes
		/// or the buffer is full, so data beyond this many bytes is never delivered.
		/// </summary>
		private const Int32 MAX_BYTES = 1024;

		private int _port;
		private TcpListener _listener;

		// The thread signalling Listen to attempt to accept a connection
		private ManualResetEvent _acceptEvent = new ManualResetEvent(false);
		// Signalling Listen will stop waiting for connections.
		private ManualResetEvent _allDoneEvent = new ManualResetEvent(false);
		// Stores TcpClient and extra information about them; locked while it is used.
		private static Dictionary<TcpClient, ClientData> _clientDataMap = new Dictionary<TcpClient, ClientData>(1);

		private string _address = string.Empty;
		private bool _isRunning;
		#endregion

		/// <summary>
		/// Creates a new <see cref="SocketListener"/> object
		/// </summary>
		/// <param name="ipAddr">address to bind listener socket to</param>
		/// <param name="port">port to bind listener socket to</param>
		public SocketListener(string ipAddr, int port)
		{
			if (string.IsNullOrEmpty(ipAddr)) { throw new ArgumentException("value must be a valid IP address", "ipAddr"); }
			if (port <= 0) { throw new ArgumentException("value must be > 0", "port"); }
			this.Address = ipAddr;
			this.Port = port;
		}

		#region Properties
		/// <summary>
		/// Address of socket to listen too
		/// </summary>
		protected string Address
		{
			get { return _address; }
			private set { _address = value; }
		}
		/// <summary>
		/// Port of socket to listen too
		/// </summary>
		protected int Port
		{
			get { return _port; }
			private set { _port = value; }
		}
		/// <summary>
		/// Socket Listener
		/// </summary>
		protected TcpListener Listener
		{
			get { return _listener; }
			private set { _listener = value; }
		}
		#endregion

		#region Start/Stop Methods
		/// <summary>
		/// Starts the processing of messages over the socket
		/// </summary>
		public void Start()
		{
			// The listener socket is created on the pool thread, so a bad address or a busy port
			// surfaces there and not as an exception from Start; IsRunning then turns false.
			IsRunning = true;
			// Set to non-signaled here, so a Stop that comes before the thread runs still counts.
			_allDoneEvent.Reset();
			// start a thread to listen on.
			ThreadPool.QueueUserWorkItem(new WaitCallback(ListenThread), this);
		}
		/// <summary>
		/// Is socket listener running
		/// </summary>
		public Boolean IsRunning
		{
			get { return _isRunning; }
			protected set { _isRunning = value; }
		}
		/// <summary>
		/// Stops the listener (Thread-Safe)
		/// </summary>
		public void Stop()
		{
			IsRunning = false;

			// This wakes the WaitAny in ListenThread, which then leaves the loop and closes the
			// sockets.
			_allDoneEvent.Set();
		}
		#endregion

		#region Event Handling
		public event EventHandler<NewDataEventArgs> NewDataAvailable;

		protected void RaiseNewDataAvailable(Byte[] data)
		{
			if (NewDataAvailable != null) { NewDataAvailable(this, new NewDataEventArgs(data)); }
		}
		#endregion

		#region Listen methods
		/// <summary>
		/// Use to listen for client connections.
		/// </summary>
		private static void ListenThread(Object state)
		{
			SocketListener listener = (SocketListener)state;
			// Cleared first so the finally block can tell whether a socket was ever created.
			listener.Listener = null;

			try {

				// create a listener socket.
				listener.Listener = new TcpListener(IPAddress.Parse(listener.Address), listener.Port);
				listener.Listener.Start();

				// Loop for each new connection.
				do {
					// Set the event to non-signaled state.
					listener._acceptEvent.Reset();
					// Only one accept is outstanding at a time. The next one is queued only after
					// AcceptCallback sets _acceptEvent.
					listener.Listener.BeginAcceptTcpClient(new AsyncCallback(AcceptCallback), listener);

					// Wait until a connection is made or completion signal is received (Stop method)
					int i = WaitHandle.WaitAny(new WaitHandle[] { listener._allDoneEvent, listener._acceptEvent });
					// check to see if we are done
					if (i == 0) {
						// Done, exit
						break;
					}
				}
				while (true);
			}
			catch (SocketException) {
				// We're done here: the socket could not be made or bound.
				listener.IsRunning = false;
			}
			finally {
				// Keys are gathered first because removing entries from a Dictionary while
				// enumerating it throws.
				List<TcpClient> keysToRemove = new List<TcpClient>();

				lock (ClientDataMap) {
					// Close client sockets.
					foreach (TcpClient client in ClientDataMap.Keys) {
						ClientData cd = ClientDataMap[client];
						// Only clients belonging to this instance are closed, because the map is
						// shared by all instances.
						if (cd.Listener == listener) {
							// clean up dictionary and close.
							cd.Listener = null;
							cd.Buffer = null;
							keysToRemove.Add(client);
						}
					}

					// after enumerating then remove items
					foreach (TcpClient client in keysToRemove) {
						client.Close();
						ClientDataMap.Remove(client);
					}
				}
				keysToRemove = null;

				// Close server socket.
				if (listener.Listener != null) {
					listener.Listener.Stop();
				}
			}
		}
		/// <summary>
		/// The map is read and changed from several pool threads, each holding its lock.
		/// </summary>
		protected static Dictionary<TcpClient, ClientData> ClientDataMap
		{
			get
			{
				if (_clientDataMap == null) {
					_clientDataMap = new Dictionary<TcpClient, ClientData>(1);
				}
				return _clientDataMap;
			}
		}
		private static void AcceptCallback(IAsyncResult ar)
		{
			// Get the socket that handles the client request.
			SocketListener listener = (SocketListener)ar.AsyncState;
			TcpClient client = null;
			try {
				// This runs on a pool thread. If it throws, AcceptCallback still sets _acceptEvent
				// so the accept loop does not stall.
				client = listener.Listener.EndAcceptTcpClient(ar);
				if (client.GetStream().CanRead) {
					// create a buffer that maps to this client
					Byte[] buff = new Byte[MAX_BYTES];
					lock (ClientDataMap) {
						ClientDataMap[client] = new ClientData(listener, buff);
					}
					NetworkStream strm = client.GetStream();
					// start waiting for input
					strm.BeginRead(buff, 0, buff.Length, new AsyncCallback(ReadCallback), client);
				}
			}
			catch (Exception) {
				// we're done here.
				if (client != null) {
					client.Close();
				}
			}
			// Signal the main thread to continue.
			listener._acceptEvent.Set();
		}
		/// <summary>
		/// A connection is read until the client closes it or the buffer is full. What was read
		/// is dispatched, and then the client is removed and closed.
		/// </summary>
		private static void ReadCallback(IAsyncResult ar)
		{
			TcpClient client = (TcpClient)ar.AsyncState;
			try {
				NetworkStream ns = client.GetStream();
				Int32 read = ns.EndRead(ar);
				lock (ClientDataMap) {
					if (ClientDataMap.ContainsKey(client)) {
						ClientData entry = ClientDataMap[client];
						entry.Count += read;
						// A message may come in several segments, so reading goes on until the
						// client closes or the buffer is full.
						if (read > 0 && entry.Count < MAX_BYTES) {
							ClientDataMap[client] = entry;
							ns.BeginRead(entry.Buffer, entry.Count, MAX_BYTES - entry.Count, new AsyncCallback(ReadCallback), client);
							return;
						}
						if (entry.Count > 0) {
							// Only the bytes read are copied. The copy lets the UI thread keep them
							// after the client entry is removed below.
							Byte[] buff = new Byte[entry.Count];
							Array.Copy(entry.Buffer, buff, entry.Count);
							ClientData cd = new ClientData(entry.Listener, buff);
							// Data is available, raise an event to inform subscribers.
							Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new OneArgDelegate(OnDataReceived), cd);
							// ClientData is a struct, so clearing this local copy does not touch the copy
							// already queued to the dispatcher.
							cd.Buffer = null;
							buff = null;
						}
					}
				}
			}
			catch (Exception) {
				// we don't care
			}

			// clean up this client.
			lock (ClientDataMap) {
				if (ClientDataMap.ContainsKey(client)) {
					// let it go
					ClientDataMap.Remove(client);
				}
			}
			client.Close();
		}
		private static void OnDataReceived(object obj)
		{
			ClientData cd = (ClientData)obj;
			// let'er rip.
			cd.Listener.RaiseNewDataAvailable(cd.Buffer);
		}
		#endregion
	} // class

	#region Helpers
	/// <summary>
	/// This is a value type, so updating a copy taken from ClientDataMap does not change the stored
	/// entry.
	/// </summary>
	public struct ClientData
	{
		public SocketListener Listener;
		public Byte[] Buffer;
		// The number of bytes read into Buffer so far.
		public Int32 Count;

		public ClientData(SocketListener listener, Byte[] buff)
		{
			Listener = listener;
			Buffer = buff;
		}
	}
	#endregion
}
