/*
 * Checks IrcAdaptor's rules for names and formatting, and that ChatManager stays off and not
 * ready, and sends nothing, when the server can't be reached or refuses the nick.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZaltaRio.IRCil.Engine;
using ZaltaRio.IRCil.Gui;

namespace IRCil.Tests
{
	/// <summary>
	/// The rules the jobs rest on: the adaptor's names and texts, and ChatManager's states.
	/// </summary>
	public class EngineTests
	{
		[Fact]
		public void AdaptorEncodesRoomsAndDecodesNicksAndFormatting()
		{
			IrcAdaptor adaptor = ChatManager.Instance.CurrentAdaptor;
			Assert.Equal("#כניסה", adaptor.EncodeChannel("כניסה"));
			Assert.Equal("#room", adaptor.EncodeChannel("#room"));
			Assert.Equal("&local", adaptor.EncodeChannel("&local"));
			Assert.Equal("כניסה", adaptor.DecodeChannel("#כניסה"));
			Assert.Equal("nick", adaptor.DecodeNick("@nick"));
			Assert.Equal("nick", adaptor.DecodeNick("+nick"));
			Assert.Equal("nick", adaptor.DecodeNick("nick"));
			Assert.Equal("bold red blue 5 plain ital under", adaptor.DecodeMessage(
				"\u0002bold\u0002 \u000304red\u0003 \u00034,12blue\u000F 5 \u0016plain\u0016 \u001Dital\u001D \u001Funder"));
			Assert.Equal("", adaptor.DecodeMessage("\u0002\u000311\u000F"));
		}

		[Fact]
		public void ChatManagerIsOffWhenUnreachableOrTheNickIsRefusedAndSendsNothingThen()
		{
			Ui.Run(() =>
			{
				// The windows' connection check would end the program while the connection is off.
				Ui.Field<Timer>(typeof(frmMain), "sConnectionCheckTimer").Change(Timeout.Infinite, Timeout.Infinite);
				// Binding port 0 gets a free port from the system. Stopping the listener at once
				// leaves nothing listening there, so the connect below fails.
				TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
				closed.Start();
				int port = ((IPEndPoint)closed.LocalEndpoint).Port;
				closed.Stop();
				ChatManager.Instance.ConnectToIrc("127.0.0.1", port, Ui.NewNick());
				// The TcpClient constructor threw before the connection stored it, so every state
				// reads false.
				Assert.False(ChatManager.Instance.IsConnectionOn);
				Assert.False(ChatManager.Instance.Connected);
				Assert.False(ChatManager.Instance.IsReady);
				// With no writer, Send returns at once, so these calls neither send nor throw.
				ChatManager.Instance.JoinRoom("nowhere");
				ChatManager.Instance.SendPublicMessage("lost", "nowhere");
				ChatManager.Instance.DisconnectFromIrc();

				using (Peer peer = new Peer())
				{
					string refused = null;
					// The handler stays on ChatManager's single Listener after this test ends.
					ChatManager.Instance.IRCEvents.OnNickError += (nick, reason) => refused = nick;
					// The test expects the server to refuse peer.Nick with 432 or 433. With no 001
					// welcome yet, the connection then drops its socket.
					ChatManager.Instance.ConnectToIrc("127.0.0.1", Ui.Port, peer.Nick);
					Ui.WaitFor(() => refused != null && !ChatManager.Instance.IsConnectionOn, "the refused nick to end the connection");
					Assert.Equal(peer.Nick, refused);
					Assert.False(ChatManager.Instance.IsReady);
				}
				Ui.EnsureConnected();
			});
		}
	}
}
