// Small working replacement for the Sharkbite.Irc library (served by no registry), written from
// IRCil .Net's calls: who sent a line, and what WHOIS told of a user.
namespace Sharkbite.Irc
{
	public class UserInfo
	{
		private string mNick, mUser = "", mHostname = "";

		/// <summary>
		/// Parses a line's prefix: "nick!user@host", or a server's name, which fills Nick alone.
		/// </summary>
		public UserInfo(string prefix)
		{
			int bang = prefix.IndexOf('!'), at = prefix.IndexOf('@');
			if (bang < 0 || at < bang)
			{
				mNick = prefix;
				return;
			}
			mNick = prefix.Substring(0, bang);
			mUser = prefix.Substring(bang + 1, at - bang - 1);
			mHostname = prefix.Substring(at + 1);
		}

		internal UserInfo(string nick, string user, string hostname)
		{
			mNick = nick;
			mUser = user;
			mHostname = hostname;
		}

		public string Nick { get { return mNick; } }
		public string User { get { return mUser; } }
		public string Hostname { get { return mHostname; } }
	}

	public class WhoisInfo
	{
		internal UserInfo mUser;
		internal string mRealName = "", mServer = "", mServerDescription = "";
		internal bool mOperator;
		internal long mIdleTime;

		public UserInfo User { get { return mUser; } }
		public string RealName { get { return mRealName; } }
		public bool Operator { get { return mOperator; } }
		public long IdleTime { get { return mIdleTime; } }
		public string Server { get { return mServer; } }
		public string ServerDescription { get { return mServerDescription; } }
	}
}
