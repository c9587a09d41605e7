using System.Net.Sockets;
using Sharkbite.Irc;

namespace ZaltaRio.IRCil.Engine
{
	/// <summary>
	/// The program's one way to the chat server: keeps the connection and sends what the windows ask.
	/// </summary>
	public class ChatManager
	{
		private static ChatManager sInstance = new ChatManager();
		private Connection mConnection = new Connection();
		private IrcAdaptor mAdaptor = new IrcAdaptor();
		private string mServer;
		private int mPort;
		private string mNick;
		/// <summary>
		/// ISON requests sent on this connection and not yet answered; the server answers them in
		/// the order they were sent.
		/// </summary>
		private int mIsOnPending;

		private ChatManager()
		{
			mConnection.Listener.OnIson += new IsonEventHandler(this.IsOnAnswered);
		}

		public static ChatManager Instance
		{
			get{return sInstance;}
		}

		/// <summary>
		/// The connection's events, the same object for the program's life.
		/// </summary>
		public Listener IRCEvents
		{
			get{return mConnection.Listener;}
		}

		/// <summary>
		/// The socket to the server is up.
		/// </summary>
		public bool Connected
		{
			get{return mConnection.Connected;}
		}

		/// <summary>
		/// A connection is kept: off when connecting failed, the server closed it, the nick was
		/// refused before the welcome, or DisconnectFromIrc ran.
		/// </summary>
		public bool IsConnectionOn
		{
			get{return mConnection.Connected;}
		}

		/// <summary>
		/// The server welcomed the user.
		/// </summary>
		public bool IsReady
		{
			get{return mConnection.Registered;}
		}

		/// <summary>
		/// The nick as the server confirmed it.
		/// </summary>
		public string CurrentNick
		{
			get{return mConnection.Nick;}
		}

		public ServerType ServerType
		{
			get{return ServerType.IRC;}
		}

		public IrcAdaptor CurrentAdaptor
		{
			get{return mAdaptor;}
		}

		/// <summary>
		/// Drops any earlier connection and connects. A server that can't be reached leaves the
		/// connection off.
		/// </summary>
		public void ConnectToIrc(string server, int port, string nick)
		{
			mServer = server;
			mPort = port;
			mNick = nick;
			mIsOnPending = 0;
			try
			{
				mConnection.Connect(server, port, nick);
			}
			catch (SocketException)
			{
			}
		}

		public void ReConnectToIrc()
		{
			ConnectToIrc(mServer, mPort, mNick);
		}

		public void DisconnectFromIrc()
		{
			mConnection.Disconnect("IRCil .Net");
		}

		public void ListChannels()
		{
			mConnection.List();
		}

		public void RefreshAllFromServer()
		{
			mConnection.List();
		}

		public void JoinRoom(string room)
		{
			mConnection.Join(mAdaptor.EncodeChannel(room));
		}

		public void PartRoom(string room)
		{
			mConnection.Part(mAdaptor.EncodeChannel(room));
		}

		public void RefreshChannelNames(string room)
		{
			mConnection.Names(mAdaptor.EncodeChannel(room));
		}

		public void SendPublicMessage(string text, string room)
		{
			mConnection.PrivateMessage(mAdaptor.EncodeChannel(room), text);
		}

		public void SendPrivateMessage(string nick, string text)
		{
			mConnection.PrivateMessage(nick, text);
		}

		public void WhoIS(string nick)
		{
			mConnection.Whois(nick);
		}

		public void ChangeTopic(string topic, string room)
		{
			mConnection.Topic(mAdaptor.EncodeChannel(room), topic);
		}

		/// <summary>
		/// Asks whether the nick is on. Returns how many replies to earlier requests come before
		/// this one's.
		/// </summary>
		public int IsNickOn(string nick)
		{
			mConnection.Ison(nick);
			return mIsOnPending++;
		}

		private void IsOnAnswered(string nicks)
		{
			mIsOnPending--;
		}

		public void ChangeNick(string nick)
		{
			mConnection.ChangeNick(nick);
		}
	}
}
