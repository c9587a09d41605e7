/*
 * Runs a raw IRC client against the local test server: it registers, waits for the 001 welcome and
 * for each room's 366 reply, then joins. A background thread records every received line and
 * answers PING, and tests poll those lines through Saw or WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IRCil.Tests
{
	/// <summary>
	/// The other user: a plain IRC client writing raw lines to the local server.
	/// </summary>
	sealed class Peer : IDisposable
	{
		readonly TcpClient mClient;
		readonly StreamWriter mWriter;
		readonly List<string> mLines = new List<string>();
		public readonly string Nick = Ui.NewNick("p");

		public Peer(params string[] rooms)
		{
			mClient = new TcpClient("127.0.0.1", Ui.Port);
			mWriter = new StreamWriter(mClient.GetStream(), new UTF8Encoding(false));
			mWriter.AutoFlush = true;
			// The reader must run before registering, since the waits below check lines only it
			// records.
			new Thread(Read) { IsBackground = true }.Start();
			Send("NICK " + Nick);
			Send("USER " + Nick + " 0 * :Peer " + Nick);
			Ui.WaitFor(() => Saw(" 001 "), Nick + " welcomed");
			foreach (string room in rooms)
			{
				Send("JOIN #" + room);
				Ui.WaitFor(() => Saw(" 366 " + Nick + " #" + room), Nick + " in " + room);
			}
		}

		public void Send(string line)
		{
			// Both tests and the reader thread's PONG replies write here.
			lock (mWriter)
				mWriter.Write(line + "\r\n");
		}

		public bool Saw(string text)
		{
			// Any line ever received still matches, even from earlier waits.
			lock (mLines)
				return mLines.Exists(line => line.Contains(text));
		}

		public void WaitFor(string text)
		{
			Ui.WaitFor(() => Saw(text), Nick + " seeing \"" + text + "\"");
		}

		void Read()
		{
			try
			{
				StreamReader reader = new StreamReader(mClient.GetStream(), new UTF8Encoding(false));
				for (string line; (line = reader.ReadLine()) != null; )
				{
					// "PING :x" becomes "PONG :x", keeping everything after the first four
					// characters.
					if (line.StartsWith("PING"))
						Send("PONG" + line.Substring(4));
					lock (mLines)
						mLines.Add(line);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		public void Dispose()
		{
			Send("QUIT :bye");
			mClient.Close();
		}
	}
}
