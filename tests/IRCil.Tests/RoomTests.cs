/*
 * Drives the main room window against a local server, with peer clients in named rooms producing
 * the events it must show. These cover room list rows, users list changes, echoed and received
 * messages, ignore, whois, topic, is-on and nick change. Each test opens a room and acts through
 * form controls or private handlers. It then waits on lines the peer receives or on the window's
 * text. Each test uses its own room names, so rows and users from other tests do not mix in. Me
 * reads the engine's current nick on every call, because the nick-change test replaces it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Sharkbite.Irc;
using Xunit;
using ZaltaRio.IRCil.Engine;
using ZaltaRio.IRCil.Gui;

namespace IRCil.Tests
{
	/// <summary>
	/// The main room window's jobs, against the local server and a second client.
	/// </summary>
	public class RoomTests
	{
		static string Me
		{
			get { return ChatManager.Instance.CurrentNick; }
		}

		/// <summary>
		/// Rows are matched on the third column, the room name. The first column holds the topic
		/// and the second the user count, as the listing test checks.
		/// </summary>
		static ListViewItem[] Rooms(frmMain form, string name)
		{
			return Ui.Field<ListView>(form, "lstRooms").Items.Cast<ListViewItem>().Where(item => item.SubItems[2].Text == name).ToArray();
		}

		static void SelectRoom(frmMain form, string name)
		{
			// A row can only be selected after a list refresh has filled it, hence the wait before
			// indexing.
			Ui.WaitFor(() => Rooms(form, name).Length > 0, "room " + name + " listed");
			Rooms(form, name)[0].Selected = true;
		}

		[Fact]
		public void RoomsAreListedOnceWithTopicCountAndName()
		{
			Ui.Run(() =>
			{
				using (Peer peer = new Peer("lista"))
				{
					peer.Send("TOPIC #lista :first topic");
					peer.WaitFor("TOPIC #lista");
					frmMain form = Ui.OpenRoom("lista");
					Assert.Equal("lista", Ui.Field<TextBox>(form, "txtCurrRoom").Text);
					// ends counts OnList callbacks whose last flag is set, one per finished
					// listing. Waiting for one such end after RefreshAllFromServer means the
					// second listing has arrived, and Single then shows the room was not added a
					// second time.
					int ends = 0;
					ListEventHandler counter = (channel, count, topic, last) => ends += last ? 1 : 0;
					ChatManager.Instance.IRCEvents.OnList += counter;
					ChatManager.Instance.RefreshAllFromServer();
					Ui.WaitFor(() => ends == 1, "a second list");
					ChatManager.Instance.IRCEvents.OnList -= counter;
					ListViewItem row = Rooms(form, "lista").Single();
					Assert.Equal("first topic", row.SubItems[0].Text);
					Assert.Equal("1", row.SubItems[1].Text);
				}
			});
		}

		[Fact]
		public void UsersListFollowsNamesJoinsPartsAndQuitsWithSystemMessages()
		{
			Ui.Run(() =>
			{
				Peer first = new Peer("usersa");
				{
					frmMain form = Ui.OpenRoom("usersa");
					// Both sides are sorted because the users list's order is not part of what is
					// checked.
					Assert.Equal(new[] {first.Nick, Me}.OrderBy(n => n), Ui.Users(form).OrderBy(n => n));
					Peer second = new Peer("usersa");
					Ui.WaitFor(() => Ui.Users(form).Contains(second.Nick), "join added");
					Ui.WaitForText(form, "הצטרפ/ה לחדר usersa : " + second.Nick);
					second.Send("PART #usersa :later");
					Ui.WaitFor(() => !Ui.Users(form).Contains(second.Nick), "part removed");
					Ui.WaitForText(form, "עזב/ה את החדר usersa : " + second.Nick);
					string renamed = Ui.NewNick("p");
					// The peer renames while still in the room; the list must drop the old nick
					// and show the new one.
					first.Send("NICK " + renamed);
					Ui.WaitFor(() => Ui.Users(form).Contains(renamed) && !Ui.Users(form).Contains(first.Nick), "nick change followed");
					// second has already parted, so only first's quit changes the list, and the
					// quit line names the renamed nick.
					second.Dispose();
					first.Dispose();
					Ui.WaitFor(() => !Ui.Users(form).Contains(renamed), "quit removed");
					Ui.WaitForText(form, "המשתמש: " + renamed + " עזב את הצ'ט.");
					Assert.Equal(new[] {Me}, Ui.Users(form));
				}
			});
		}

		[Fact]
		public void EnterRoomInCurrentWindowLeavesTheOldAndRefillsUsers()
		{
			Ui.Run(() =>
			{
				// The peer sits in both rooms, so curb is listed for selection and its expected
				// users are known.
				using (Peer peer = new Peer("cura", "curb"))
				{
					frmMain form = Ui.OpenRoom("cura");
					ChatManager.Instance.RefreshAllFromServer();
					SelectRoom(form, "curb");
					Ui.Call(form, "menuItemEnterInCurrent_Click", form, EventArgs.Empty);
					// The old room's PART must reach the peer before the new room's JOIN; the peer
					// sees both because it is in both rooms.
					peer.WaitFor(" PART #cura");
					peer.WaitFor(" JOIN :#curb");
					Assert.Equal("curb", Ui.Field<TextBox>(form, "txtCurrRoom").Text);
					Ui.WaitFor(() => Ui.Users(form).Contains(Me), "users of curb");
					Assert.Equal(new[] {peer.Nick, Me}.OrderBy(n => n), Ui.Users(form).OrderBy(n => n));
				}
			});
		}

		[Fact]
		public void EnterRoomInNewWindowOpensASecondRoomWindow()
		{
			Ui.Run(() =>
			{
				using (Peer peer = new Peer("newb"))
				{
					frmMain form = Ui.OpenRoom("newa");
					ChatManager.Instance.RefreshAllFromServer();
					SelectRoom(form, "newb");
					Ui.Call(form, "menuItemEnterInNew_Click", form, EventArgs.Empty);
					// The new window is taken as the last open form; it must be a different
					// frmMain while the first keeps its room.
					frmMain second = (frmMain)Ui.OpenForms[Ui.OpenForms.Count - 1];
					Assert.NotSame(form, second);
					Ui.WaitFor(() => second.Visible && Ui.Users(second).Contains(Me), "second window's users");
					Assert.Contains(peer.Nick, Ui.Users(second));
					Assert.Equal("newb", Ui.Field<TextBox>(second, "txtCurrRoom").Text);
					Assert.Equal("newa", Ui.Field<TextBox>(form, "txtCurrRoom").Text);
					// The peer is only in newb, so its absence from the first window shows that
					// each window keeps its own users list.
					Assert.DoesNotContain(peer.Nick, Ui.Users(form));
				}
			});
		}

		[Fact]
		public void SayToRoomSendsAndEchoesAndShowsOthersButNotIgnoredNicks()
		{
			Ui.Run(() =>
			{
				using (Peer loud = new Peer("saya", "sayb"))
				using (Peer quiet = new Peer("saya"))
				{
					frmMain form = Ui.OpenRoom("saya");
					// The client also joins sayb, so a message sent there reaches it but must not
					// show in the saya window.
					ChatManager.Instance.JoinRoom("sayb");
					// Waiting for the join as the peer sees it ensures the join is done before
					// anything is sent to sayb.
					loud.WaitFor(Me + "!~" + Me + "@127.0.0.1 JOIN :#sayb");
					Ui.Type(form, "txtSay", "hello room");
					Ui.Click(form, "btnSayToRoom");
					loud.WaitFor("PRIVMSG #saya :hello room");
					// The client's own room messages are written locally with an arrow prefix.
					Assert.Contains("--> hello room", Ui.RoomText(form));
					Ui.Type(form, "txtSay", "by enter");
					Ui.PressEnter(form);
					loud.WaitFor("PRIVMSG #saya :by enter");
					Assert.Equal("", Ui.Field<TextBox>(form, "txtSay").Text);

					Ui.WaitFor(() => Ui.Users(form).Contains(quiet.Nick), "users listed");
					Ui.Select(form, quiet.Nick);
					Ui.Click(form, "btnIgnore");
					quiet.Send("PRIVMSG #saya :secret words");
					quiet.Send("NOTICE #saya :secret notice");
					loud.Send("PRIVMSG #saya :\u0002plain\u0002 words");
					loud.Send("PRIVMSG #sayb :elsewhere");
					loud.Send("NOTICE #saya :a notice");
					// loud's lines arrive in the order sent, so once its notice shows, its earlier
					// message to sayb has also been handled.
					Ui.WaitForText(form, loud.Nick + " -> a notice");
					Assert.Contains(loud.Nick + " -> plain words", Ui.RoomText(form));
					Assert.DoesNotContain("secret", Ui.RoomText(form));
					Assert.DoesNotContain("elsewhere", Ui.RoomText(form));
				}
			});
		}

		[Fact]
		public void IgnoreAndUnIgnoreConfirmEachSelectedNick()
		{
			Ui.Run(() =>
			{
				using (Peer peer = new Peer("igna"))
				{
					frmMain form = Ui.OpenRoom("igna");
					Ui.Select(form, peer.Nick);
					Ui.Click(form, "btnIgnore");
					Assert.Contains("התעלמת מ: " + peer.Nick, Ui.RoomText(form));
					Ui.Click(form, "btnIgnore");
					// A second ignore of the same nick writes an already-ignored line instead of
					// the first confirmation.
					Assert.Contains("כבר התעלמת מ: " + peer.Nick, Ui.RoomText(form));
					Ui.Click(form, "btnUnIgnore");
					Assert.Contains("ביטלת התעלמות מ: " + peer.Nick, Ui.RoomText(form));
					peer.Send("PRIVMSG #igna :heard again");
					// After the un-ignore, the nick's room messages show again.
					Ui.WaitForText(form, peer.Nick + " -> heard again");
				}
			});
		}

		[Fact]
		public void PrivateFromMainWindowGoesToEachSelectedUserOrWarns()
		{
			Ui.Run(() =>
			{
				using (Peer first = new Peer("priva"))
				using (Peer second = new Peer("priva"))
				{
					frmMain form = Ui.OpenRoom("priva");
					Ui.Type(form, "txtSay", "psst");
					Ui.Click(form, "btnSayPrivate");
					// With no user selected, the click only raises one message box and sends
					// nothing.
					Assert.Equal(new[] {"שים/י לב"}, Ui.Boxes);
					Ui.Select(form, first.Nick, second.Nick);
					Ui.Click(form, "btnSayPrivate");
					// With two nicks selected, a separate PRIVMSG goes to each.
					first.WaitFor("PRIVMSG " + first.Nick + " :psst");
					second.WaitFor("PRIVMSG " + second.Nick + " :psst");
					Assert.Contains("פרטי ל: " + second.Nick + " -> psst", Ui.RoomText(form));
					Ui.Click(form, "btnSayPrivate");
					// A third click with no new input raises a second box, so clicking again does
					// not resend the last message.
					Assert.Equal(2, Ui.Boxes.Count);
				}
			});
		}

		[Fact]
		public void WhoIsWritesTheAnswerOrTheServersErrorAlsoAfterAnotherWindowClosed()
		{
			Ui.Run(() =>
			{
				using (Peer peer = new Peer("whoa"))
				{
					frmMain form = Ui.OpenRoom("whoa");
					Ui.Select(form, peer.Nick);
					Ui.Click(form, "btnWhoIs");
					Ui.WaitForText(form, "Server Description: ");
					Assert.Contains("מידע על משתמש: ", Ui.RoomText(form));
					Assert.Contains("Nick: " + peer.Nick, Ui.RoomText(form));
					Assert.Contains("Real Name: Peer " + peer.Nick, Ui.RoomText(form));
					Assert.Contains("Server: irc.localhost", Ui.RoomText(form));
					// The unknown nick's error must be written to a window that is still open
					// after the first window closed.
					frmMain second = Ui.OpenRoom("whob");
					form.Close();
					ChatManager.Instance.WhoIS("nobody9");
					Ui.WaitForText(second, "שגיאה: ");
					Assert.Contains("nobody9", Ui.RoomText(second));
				}
			});
		}

		[Fact]
		public void ChangeTopicComesBackAsASystemMessage()
		{
			Ui.Run(() =>
			{
				using (Peer peer = new Peer("topa"))
				{
					frmMain form = Ui.OpenRoom("topa");
					Ui.Type(form, "txtTopic", "new topic");
					Ui.Click(form, "btnChangeTopic");
					peer.WaitFor("TOPIC #topa :new topic");
					Ui.WaitForText(form, "נושא החדר שונה ל: new topic על ידי: " + Me);
				}
			});
		}

		[Fact]
		public void IsOnSaysFoundOrNotFound()
		{
			Ui.Run(() =>
			{
				using (Peer peer = new Peer())
				{
					frmMain form = Ui.OpenRoom("isona");
					Ui.Type(form, "txtIsOn", peer.Nick);
					// Another window's request for a nick that is not on is answered first.
					ChatManager.Instance.IsNickOn("nobody7");
					Ui.Click(form, "btnIsOn");
					Ui.WaitForText(form, "המשתמש: " + peer.Nick + " נמצא בצ'ט");
					// This fails if the earlier empty reply was taken as this window's answer.
					Assert.DoesNotContain("לא נמצא", Ui.RoomText(form));
					// The nick box is cleared after the request is sent.
					Assert.Equal("", Ui.Field<TextBox>(form, "txtIsOn").Text);
					Ui.Type(form, "txtIsOn", "nobody8");
					Ui.Click(form, "btnIsOn");
					Ui.WaitForText(form, "המשתמש המבוקש לא נמצא בצ'ט.");
				}
			});
		}

		[Fact]
		public void ChangeNickShowsInTitleOnceConfirmedAndATakenNickShowsErrorAndLoginAgain()
		{
			Ui.Run(() =>
			{
				using (Peer peer = new Peer())
				{
					frmMain form = Ui.OpenRoom("nicka");
					string nick = Ui.NewNick("n");
					Ui.Type(form, "txtNewNick", nick);
					Ui.Click(form, "btnChangeNick");
					// The title changes only once the server confirms the nick, so the wait is on
					// the title and not on the click.
					Ui.WaitFor(() => form.Text.Contains("כינוי: " + nick + " "), "title with the new nick");
					Assert.Equal(nick, Me);
					Ui.WaitFor(() => Ui.Users(form).Contains(nick), "new nick listed");

					string again = Ui.NewNick();
					// A taken nick makes the window show an error box, give itself up and ask for
					// a login again. This login handler answers with a fresh nick, so a new room
					// window opens under it.
					Ui.Login = login => Ui.LogIn(login, Ui.Port.ToString(), again);
					Ui.Type(form, "txtNewNick", peer.Nick);
					Ui.Click(form, "btnChangeNick");
					Ui.WaitFor(() => form.IsDisposed, "the window given up");
					Assert.Equal(new[] {"שגיאה", "login"}, Ui.Boxes);
					frmMain relogged = (frmMain)Ui.OpenForms[Ui.OpenForms.Count - 1];
					Ui.WaitFor(() => relogged.Visible && Ui.Users(relogged).Contains(again), "the new room window");
					Assert.Equal(again, Me);
				}
			});
		}

		[Fact]
		public void IconsBoxAppendsTheChosenIcon()
		{
			Ui.Run(() =>
			{
				frmMain form = Ui.OpenRoom("icona");
				Ui.Type(form, "txtSay", "hi ");
				ComboBox icons = Ui.Field<ComboBox>(form, "cmbIcons");
				// Index 1 is appended to the text already in the send box instead of replacing it.
				icons.SelectedIndex = 1;
				Assert.Equal("hi " + icons.Items[1], Ui.Field<TextBox>(form, "txtSay").Text);
			});
		}
	}
}
