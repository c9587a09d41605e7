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
		public void LoginRefusesAnEmptyNickThenOpensTheEntryRoomAndCancelEnds()
		{
			Ui.Run(() =>
			{
				string nick = Ui.NewNick();
				int tries = 0;
				Ui.Login = login =>
				{
					Ui.Type(login, "txtServer", "127.0.0.1");
					Ui.Type(login, "txtPort", Ui.Port.ToString());
					Ui.Type(login, "txtNick", tries++ == 0 ? "" : nick);
					Ui.Click(login, "btnOk");
				};
				Assert.True((bool)Ui.Call(typeof(frmMain), "LoginChatHandler"));
				Assert.Equal(new[] {"login", "שים/י לב", "login"}, Ui.Boxes);
				frmMain main = (frmMain)Ui.OpenForms[Ui.OpenForms.Count - 1];
				Ui.WaitFor(() => main.Visible && Ui.Users(main).Contains(nick), "main window in כניסה");
				Assert.Contains("כינוי: " + nick, main.Text);
				Assert.Contains("בשרת:   IRC", main.Text);
				Assert.Equal("כניסה", Ui.Field<TextBox>(main, "txtCurrRoom").Text);

				Ui.Login = null;
				Assert.False((bool)Ui.Call(typeof(frmMain), "LoginChatHandler"));
			});
		}
	}
}
