/*
 * Exercises private messages end to end. A peer client sends PRIVMSG or NOTICE to the current
 * nick, and the tests check three things: the line written in the room window, the private chat
 * windows among the application's open forms, and the checkbox that stops those windows from
 * opening. The second test also drives a private window's send box and icon box. It calls the
 * presence timer's tick handler by hand, so the order of requests to the server is fixed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZaltaRio.IRCil.Engine;
using ZaltaRio.IRCil.Gui;

namespace IRCil.Tests
{
	/// <summary>
	/// Private messages: received in the main window, and the private chat window.
	/// </summary>
	public class PrivateTests
	{
		/// <summary>
		/// A window is matched by its title, a fixed prefix plus the nick, so a length of 1 means
		/// exactly one window for that nick; the result is empty when none is open.
		/// </summary>
		static frmPrivateChat[] WindowsFor(string nick)
		{
			return Application.OpenForms.OfType<frmPrivateChat>().Where(form => form.Text == "פרטית : " + nick).ToArray();
		}

		static string PrivateText(frmPrivateChat form)
		{
			return Ui.Field<RichTextBox>(form, "richTextPrivate").Text;
		}

		[Fact]
		public void ReceivedPrivateMessageIsWrittenAndOpensOneWindowPerNickWhenChecked()
		{
			Ui.Run(() =>
			{
				using (Peer peer = new Peer())
				using (Peer unchecking = new Peer())
				{
					frmMain form = Ui.OpenRoom("recva");
					string me = ChatManager.Instance.CurrentNick;
					peer.Send("PRIVMSG " + me + " :yo");
					Ui.WaitForText(form, "פרטי מ: " + peer.Nick + " -> yo");
					peer.Send("NOTICE " + me + " :again");
					Ui.WaitForText(form, "פרטי מ: " + peer.Nick + " -> again");
					// Single fails if the NOTICE opened a second window, so both messages must
					// land in the one window the PRIVMSG opened.
					frmPrivateChat window = WindowsFor(peer.Nick).Single();
					Assert.Contains(peer.Nick + " -> yo", PrivateText(window));
					Assert.Contains(peer.Nick + " -> again", PrivateText(window));
					window.Close();

					// Once the checkbox is cleared, a new nick's message still reaches the main
					// window but opens no private window. A separate peer keeps the window closed
					// above from being counted.
					Ui.Field<CheckBox>(form, "chkPrivateForms").Checked = false;
					unchecking.Send("PRIVMSG " + me + " :no window");
					Ui.WaitForText(form, "פרטי מ: " + unchecking.Nick + " -> no window");
					Assert.Empty(WindowsFor(unchecking.Nick));
				}
			});
		}

		[Fact]
		public void PrivateWindowSendsReceivesSaysOnceWhenTheNickLeftAndTakesIcons()
		{
			Ui.Run(() =>
			{
				// No using blocks here: peer is disposed mid-test to make it quit, and staying is
				// disposed at the end.
				Peer peer = new Peer("pwina");
				Peer staying = new Peer();
				frmMain form = Ui.OpenRoom("pwina");
				string me = ChatManager.Instance.CurrentNick;
				peer.Send("PRIVMSG " + me + " :open up");
				staying.Send("PRIVMSG " + me + " :me too");
				Ui.WaitFor(() => WindowsFor(peer.Nick).Length == 1 && WindowsFor(staying.Nick).Length == 1, "the private windows");
				frmPrivateChat window = WindowsFor(peer.Nick)[0];
				frmPrivateChat stayingWindow = WindowsFor(staying.Nick)[0];
				Ui.Type(window, "txtSay", "by button");
				Ui.Click(window, "btnSayPrivate");
				peer.WaitFor("PRIVMSG " + peer.Nick + " :by button");
				Ui.Type(window, "txtSay", "by enter");
				Ui.PressEnter(window);
				peer.WaitFor("PRIVMSG " + peer.Nick + " :by enter");
				Assert.Contains(me + " -> by enter", PrivateText(window));
				Assert.Equal("", Ui.Field<TextBox>(window, "txtSay").Text);

				ComboBox icons = Ui.Field<ComboBox>(window, "cmbIcons");
				// The send box was just cleared, so choosing index 0 leaves it holding only that
				// icon's text.
				icons.SelectedIndex = 0;
				Assert.Equal(icons.Items[0], Ui.Field<TextBox>(window, "txtSay").Text);

				// This first tick runs while the peer is still connected, so it must not report
				// the nick gone.
				Ui.Call(window, "timerIsOnCheck_Tick", window, EventArgs.Empty);
				peer.Dispose();
				Ui.WaitForText(form, "המשתמש: " + peer.Nick + " עזב את הצ'ט.");
				Ui.Call(window, "timerIsOnCheck_Tick", window, EventArgs.Empty);
				// The other window asks before this window's empty reply comes: each takes its own.
				Ui.Call(stayingWindow, "timerIsOnCheck_Tick", stayingWindow, EventArgs.Empty);
				Ui.WaitFor(() => PrivateText(window).Contains("המשתמש לא נמצא בצ'ט."), "the gone line");
				// After the nick is reported gone the timer is stopped, so no later tick can add
				// the gone line again.
				Assert.False(Ui.Field<Timer>(window, "timerIsOnCheck").Enabled);
				Assert.Single(PrivateText(window).Split('\n').Where(line => line.Contains("לא נמצא")));
				// The staying window's reply is known to be handled only once mRequestingNick is
				// false; checking its text earlier could pass before the answer arrived.
				Ui.WaitFor(() => !Ui.Field<bool>(stayingWindow, "mRequestingNick"), "the staying nick's reply");
				Assert.DoesNotContain("לא נמצא", PrivateText(stayingWindow));
				Assert.True(Ui.Field<Timer>(stayingWindow, "timerIsOnCheck").Enabled);
				staying.Dispose();
				stayingWindow.Close();
				window.Close();
			});
		}
	}
}
