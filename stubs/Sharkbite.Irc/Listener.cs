// Small working replacement for the Sharkbite.Irc library (served by no registry), written from
// IRCil .Net's calls: turns the server's lines into events.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Sharkbite.Irc
{
	public class Listener
	{
		public event ListEventHandler OnList;
		public event NamesEventHandler OnNames;
		public event JoinEventHandler OnJoin;
		public event PartEventHandler OnPart;
		public event TopicEventHandler OnTopic;
		public event WhoisEventHandler OnWhois;
		public event PublicMessageEventHandler OnPublic;
		public event PublicNoticeEventHandler OnPublicNotice;
		public event PrivateMessageEventHandler OnPrivate;
		public event PrivateNoticeEventHandler OnPrivateNotice;
		public event NickEventHandler OnNick;
		public event QuitEventHandler OnQuit;
		public event IsonEventHandler OnIson;
		public event NickErrorEventHandler OnNickError;
		public event ErrorMessageEventHandler OnError;

		/// <summary>
		/// The WHOIS reply being gathered until its end (318).
		/// </summary>
		private WhoisInfo mWhois;

		/// <summary>
		/// Raises the event for one line, on the reader thread, or through the context (the UI
		/// thread's) when there is one. The handlers are taken as they stand when they run there,
		/// so a handler dropped meanwhile is not called.
		/// </summary>
		internal void Dispatch(SynchronizationContext context, string prefix, string command, List<string> args)
		{
			UserInfo user = new UserInfo(prefix);
			int code;
			switch (command)
			{
				case "322":
					Raise(context, () => OnList, args[1], int.Parse(args[2]), Arg(args, 3), false);
					break;
				case "323":
					Raise(context, () => OnList, "", 0, "", true);
					break;
				case "353":
					Raise(context, () => OnNames, args[2], Arg(args, 3).Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries), false);
					break;
				case "366":
					Raise(context, () => OnNames, args[1], new string[0], true);
					break;
				case "311":
					mWhois = new WhoisInfo();
					mWhois.mUser = new UserInfo(args[1], args[2], args[3]);
					mWhois.mRealName = Arg(args, 5);
					break;
				case "312":
					if (mWhois != null)
					{
						mWhois.mServer = args[2];
						mWhois.mServerDescription = Arg(args, 3);
					}
					break;
				case "313":
					if (mWhois != null)
						mWhois.mOperator = true;
					break;
				case "317":
					if (mWhois != null)
						mWhois.mIdleTime = long.Parse(args[2]);
					break;
				case "318":
					if (mWhois != null)
						Raise(context, () => OnWhois, mWhois);
					mWhois = null;
					break;
				case "303":
					Raise(context, () => OnIson, Arg(args, 1).Trim());
					break;
				case "432":
				case "433":
					Raise(context, () => OnNickError, args[1], Arg(args, 2));
					break;
				case "JOIN":
					Raise(context, () => OnJoin, user, args[0]);
					break;
				case "PART":
					Raise(context, () => OnPart, user, args[0], Arg(args, 1));
					break;
				case "QUIT":
					Raise(context, () => OnQuit, user, Arg(args, 0));
					break;
				case "NICK":
					Raise(context, () => OnNick, user, args[0]);
					break;
				case "TOPIC":
					Raise(context, () => OnTopic, user, args[0], Arg(args, 1));
					break;
				case "PRIVMSG":
					if (IsChannel(args[0]))
						Raise(context, () => OnPublic, user, args[0], args[1]);
					else
						Raise(context, () => OnPrivate, user, args[1]);
					break;
				case "NOTICE":
					if (IsChannel(args[0]))
						Raise(context, () => OnPublicNotice, user, args[0], args[1]);
					else
						Raise(context, () => OnPrivateNotice, user, args[1]);
					break;
				default:
					if (int.TryParse(command, out code) && code >= 400 && code < 600)
						Raise(context, () => OnError, code, string.Join(" ", args.GetRange(1, args.Count - 1).ToArray()));
					break;
			}
		}

		private static bool IsChannel(string target)
		{
			return target.StartsWith("#") || target.StartsWith("&");
		}

		private static string Arg(List<string> args, int index)
		{
			return index < args.Count ? args[index] : "";
		}

		private static void Raise(SynchronizationContext context, Func<Delegate> handlers, params object[] args)
		{
			if (context == null)
				Invoke(handlers(), args);
			else
				context.Post(delegate { Invoke(handlers(), args); }, null);
		}

		private static void Invoke(Delegate handlers, object[] args)
		{
			if (handlers != null)
				handlers.DynamicInvoke(args);
		}
	}
}
