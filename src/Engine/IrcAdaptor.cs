using System.Text.RegularExpressions;

namespace ZaltaRio.IRCil.Engine
{
	/// <summary>
	/// Translates between the names and texts the windows show and those of a standard IRC server.
	/// </summary>
	public class IrcAdaptor
	{
		/// <summary>
		/// IRC formatting codes: bold, colour with its digits, reset, reverse, italic, underline.
		/// </summary>
		private static readonly Regex sFormatting = new Regex("\x03(\\d{1,2}(,\\d{1,2})?)?|[\x02\x0F\x16\x1D\x1F]");

		private static readonly string[] sIcons = {":)", ";)", ":(", ":D", ":P", ":O", ":/", "<3"};

		/// <summary>
		/// The text icons that the icons boxes offer.
		/// </summary>
		public string[] IconList
		{
			get{return sIcons;}
		}

		public string EncodeChannel(string room)
		{
			if (room.StartsWith("#") || room.StartsWith("&"))
			{
				return room;
			}
			return "#" + room;
		}

		public string DecodeChannel(string channel)
		{
			return channel.StartsWith("#") ? channel.Substring(1) : channel;
		}

		/// <summary>
		/// Drops the status mark (@ or +) that a Names reply puts before a nick.
		/// </summary>
		public string DecodeNick(string nick)
		{
			return nick.TrimStart('@', '+');
		}

		public string DecodeMessage(string text)
		{
			return sFormatting.Replace(text, "");
		}

		public string DecodeTopic(string text)
		{
			return DecodeMessage(text);
		}
	}
}
