// Small working replacement for the Sharkbite.Irc library (served by no registry), written from
// IRCil .Net's calls: the handler types of the Listener's events.
namespace Sharkbite.Irc
{
	public delegate void ListEventHandler(string channel, int visibleNickCount, string topic, bool last);
	public delegate void NamesEventHandler(string channel, string[] nicks, bool last);
	public delegate void JoinEventHandler(UserInfo user, string channel);
	public delegate void PartEventHandler(UserInfo user, string channel, string reason);
	public delegate void TopicEventHandler(UserInfo user, string channel, string newTopic);
	public delegate void WhoisEventHandler(WhoisInfo whoisInfo);
	public delegate void PublicMessageEventHandler(UserInfo user, string channel, string message);
	public delegate void PublicNoticeEventHandler(UserInfo user, string channel, string notice);
	public delegate void PrivateMessageEventHandler(UserInfo user, string message);
	public delegate void PrivateNoticeEventHandler(UserInfo user, string notice);
	public delegate void NickEventHandler(UserInfo user, string newNick);
	public delegate void QuitEventHandler(UserInfo user, string reason);
	public delegate void IsonEventHandler(string nicks);
	public delegate void NickErrorEventHandler(string badNick, string reason);
	public delegate void ErrorMessageEventHandler(int code, string message);
}
