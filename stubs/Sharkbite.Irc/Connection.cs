// Small working replacement for the Sharkbite.Irc library (served by no registry), written from
// IRCil .Net's calls: one client connection to an IRC server over TCP, UTF-8 on the wire.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Sharkbite.Irc
{
	/// <summary>
	/// Kept for the program's life with one Listener; each Connect opens a new socket and reader
	/// thread and drops the earlier one.
	/// </summary>
	public class Connection
	{
		private readonly Listener mListener = new Listener();
		private readonly object mLock = new object();
		private TcpClient mClient;
		private StreamWriter mWriter;
		private volatile bool mRegistered;
		private volatile string mNick;

		public Listener Listener { get { return mListener; } }

		/// <summary>
		/// The socket is up.
		/// </summary>
		public bool Connected { get { lock (mLock) return mClient != null; } }

		/// <summary>
		/// The server's welcome (001) came on this socket.
		/// </summary>
		public bool Registered { get { return mRegistered; } }

		/// <summary>
		/// The own nick: as asked until the server confirms one.
		/// </summary>
		public string Nick { get { return mNick; } }

		/// <summary>
		/// Connects and registers. Events are raised through the SynchronizationContext current
		/// here. Throws SocketException when the server can't be reached.
		/// </summary>
		public void Connect(string server, int port, string nick)
		{
			TcpClient earlier;
			lock (mLock)
				earlier = mClient;
			if (earlier != null)
				Drop(earlier);
			SynchronizationContext context = SynchronizationContext.Current;
			mNick = nick;
			TcpClient client = new TcpClient(server, port);
			lock (mLock)
			{
				mClient = client;
				mWriter = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
				mWriter.NewLine = "\r\n";
				mWriter.AutoFlush = true;
			}
			Thread reader = new Thread(delegate() { Read(client, context); });
			reader.IsBackground = true;
			reader.Start();
			Send("NICK " + nick);
			Send("USER " + nick + " 0 * :" + nick);
		}

		/// <summary>
		/// Says QUIT and closes the socket.
		/// </summary>
		public void Disconnect(string reason)
		{
			Send("QUIT :" + reason);
			TcpClient client;
			lock (mLock)
				client = mClient;
			if (client != null)
				Drop(client);
		}

		public void Join(string channel) { Send("JOIN " + channel); }
		public void Part(string channel) { Send("PART " + channel); }
		public void PrivateMessage(string target, string text) { Send("PRIVMSG " + target + " :" + text); }
		public void Topic(string channel, string topic) { Send("TOPIC " + channel + " :" + topic); }
		public void Names(string channel) { Send("NAMES " + channel); }
		public void List() { Send("LIST"); }
		public void Whois(string nick) { Send("WHOIS " + nick); }
		public void Ison(string nick) { Send("ISON " + nick); }
		public void ChangeNick(string nick) { Send("NICK " + nick); }

		private void Send(string line)
		{
			lock (mLock)
			{
				if (mWriter == null)
					return;
				try
				{
					mWriter.WriteLine(line);
				}
				catch (IOException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}
		}

		private void Read(TcpClient client, SynchronizationContext context)
		{
			try
			{
				StreamReader reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					lock (mLock)
					{
						if (mClient != client)
							break;
					}
					if (line.Length > 0)
						Handle(client, line, context);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			Drop(client);
		}

		/// <summary>
		/// Closes a socket; only the current one changes the state.
		/// </summary>
		private void Drop(TcpClient client)
		{
			lock (mLock)
			{
				if (mClient == client)
				{
					mClient = null;
					mWriter = null;
					mRegistered = false;
				}
			}
			client.Close();
		}

		private void Handle(TcpClient client, string line, SynchronizationContext context)
		{
			string prefix = "";
			if (line.StartsWith(":"))
			{
				int space = line.IndexOf(' ');
				if (space < 0)
					return;
				prefix = line.Substring(1, space - 1);
				line = line.Substring(space + 1);
			}
			string trailing = null;
			int colon = line.IndexOf(" :");
			if (colon >= 0)
			{
				trailing = line.Substring(colon + 2);
				line = line.Substring(0, colon);
			}
			List<string> args = new List<string>(line.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries));
			if (trailing != null)
				args.Add(trailing);
			if (args.Count == 0)
				return;
			string command = args[0].ToUpperInvariant();
			args.RemoveAt(0);
			switch (command)
			{
				case "PING":
					Send("PONG :" + (args.Count > 0 ? args[0] : ""));
					return;
				case "001":
					mNick = args[0];
					mRegistered = true;
					break;
				case "NICK":
					if (string.Equals(new UserInfo(prefix).Nick, mNick, StringComparison.OrdinalIgnoreCase))
						mNick = args[0];
					break;
			}
			mListener.Dispatch(context, prefix, command, args);
			// A nick refused before the welcome ends that connection.
			if ((command == "432" || command == "433") && !mRegistered)
				Drop(client);
		}
	}
}
