/*
 * Drives frmMain's LoginChatHandler through two bad tries and a good one that opens the main
 * window in room כניסה, then checks the cancel path.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZaltaRio.IRCil.Engine;
using ZaltaRio.IRCil.Gui;

namespace IRCil.Tests
{
	public class LoginTests
	{
		[Fact]
		public void LoginRefusesAnEmptyNickAndABadPortThenOpensTheEntryRoomAndCancelEnds()
		{
			Ui.Run(() =>
			{
				string nick = Ui.NewNick();
				// Try 0 has an empty nick and try 1 has port 70000, so btnOk_Click warns on both.
				// Try 2 connects, which gives the five boxes expected below.
				string[] nicks = {"", nick, nick};
				string[] ports = {Ui.Port.ToString(), "70000", Ui.Port.ToString()};
				int tries = 0;
				frmLogin shown = null;
				Ui.Login = login =>
				{
					shown = login;
					Ui.LogIn(login, ports[tries], nicks[tries++]);
				};
				Assert.True((bool)Ui.Call(typeof(frmMain), "LoginChatHandler"));
				Assert.Equal(new[] {"login", "שים/י לב", "login", "שים/י לב", "login"}, Ui.Boxes);
				Assert.True(shown.IsDisposed);
				frmMain main = (frmMain)Ui.OpenForms[Ui.OpenForms.Count - 1];
				Ui.WaitFor(() => main.Visible && Ui.Users(main).Contains(nick), "main window in כניסה");
				Assert.Contains("כינוי: " + nick, main.Text);
				Assert.Contains("בשרת:   IRC", main.Text);
				Assert.Equal("כניסה", Ui.Field<TextBox>(main, "txtCurrRoom").Text);

				Ui.Login = null;
				// With no login handler set, the test expects LoginChatHandler to return false.
				Assert.False((bool)Ui.Call(typeof(frmMain), "LoginChatHandler"));
			});
		}
	}
}
