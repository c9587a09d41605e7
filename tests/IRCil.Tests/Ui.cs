using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZaltaRio.IRCil.Engine;
using ZaltaRio.IRCil.Gui;

// The tests share ChatManager's one connection and one UI thread: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IRCil.Tests
{
	/// <summary>
	/// Runs test bodies on one Windows Forms thread, waits by pumping its messages, answers modal
	/// boxes and reaches the windows' private members.
	/// </summary>
	static class Ui
	{
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		static readonly BlockingCollection<Action> sWork = new BlockingCollection<Action>();
		static int sNicks;

		/// <summary>Captions of the message boxes closed, and "login" for each login window.</summary>
		public static readonly List<string> Boxes = new List<string>();
		/// <summary>What to do with a login window; null closes it (cancel).</summary>
		public static Action<frmLogin> Login;
		static bool sInLogin;
		/// <summary>An exception a handler let out of the message loop.</summary>
		static Exception sUnhandled;

		public static int Port
		{
			get { return int.Parse(Environment.GetEnvironmentVariable("IRCIL_TEST_PORT") ?? "6668"); }
		}

		static Ui()
		{
			Thread thread = new Thread(delegate()
			{
				// Mono shows a dialog for an exception a handler lets out: the test fails instead.
				Application.ThreadException += (sender, e) => sUnhandled = e.Exception;
				SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 50;
				timer.Tick += AnswerDialogs;
				timer.Start();
				foreach (Action work in sWork.GetConsumingEnumerable())
					work();
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		/// <summary>
		/// Runs a test body, then disposes the room windows it left open (which drops their
		/// handlers), so that later tests see only their own windows.
		/// </summary>
		public static void Run(Action body)
		{
			ExceptionDispatchInfo failure = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			sWork.Add(delegate
			{
				try
				{
					Boxes.Clear();
					Login = null;
					body();
				}
				catch (Exception ex)
				{
					failure = ExceptionDispatchInfo.Capture(ex is TargetInvocationException ? ex.InnerException : ex);
				}
				if (failure == null && sUnhandled != null)
					failure = ExceptionDispatchInfo.Capture(sUnhandled);
				sUnhandled = null;
				foreach (frmMain form in OpenForms.ToArray())
					form.Dispose();
				done.Set();
			});
			done.Wait();
			if (failure != null)
				failure.Throw();
		}

		public static void WaitFor(Func<bool> condition, string what)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out waiting for " + what);
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		static void AnswerDialogs(object sender, EventArgs e)
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			{
				if (form.GetType().Name.Contains("MessageBox"))
				{
					Boxes.Add(form.Text);
					form.Close();
				}
				else if (form is frmLogin && form.Visible && !sInLogin)
				{
					// Run outside this tick: Mono doesn't tick a timer again while its handler runs,
					// and the login's own message box must be answered.
					Boxes.Add("login");
					sInLogin = true;
					form.BeginInvoke((MethodInvoker)delegate
					{
						try
						{
							if (Login == null)
								form.Close();
							else
								Login((frmLogin)form);
						}
						finally
						{
							sInLogin = false;
						}
					});
				}
			}
		}

		public static string NewNick(string prefix = "t")
		{
			return prefix + Interlocked.Increment(ref sNicks);
		}

		public static void EnsureConnected()
		{
			if (!ChatManager.Instance.IsReady)
			{
				ChatManager.Instance.ConnectToIrc("127.0.0.1", Port, NewNick());
				WaitFor(() => ChatManager.Instance.IsReady, "the server's welcome");
			}
		}

		/// <summary>
		/// A room window as the program opens one, once it shows with its own nick listed.
		/// </summary>
		public static frmMain OpenRoom(string room)
		{
			EnsureConnected();
			frmMain form = new frmMain(room);
			form.Show();
			WaitFor(() => form.Visible && Users(form).Contains(ChatManager.Instance.CurrentNick), "room window " + room);
			return form;
		}

		public static T Field<T>(object target, string name)
		{
			Type type = target as Type ?? target.GetType();
			return (T)type.GetField(name, All).GetValue(target is Type ? null : target);
		}

		public static object Call(object target, string name, params object[] args)
		{
			Type type = target as Type ?? target.GetType();
			return type.GetMethod(name, All).Invoke(target is Type ? null : target, args);
		}

		public static void Click(Form form, string button)
		{
			Call(form, button + "_Click", form, EventArgs.Empty);
		}

		public static void Type(Form form, string textBox, string text)
		{
			Field<TextBox>(form, textBox).Text = text;
		}

		/// <summary>Answers a login window with the local server, the port and the nick.</summary>
		public static void LogIn(frmLogin login, string port, string nick)
		{
			Type(login, "txtServer", "127.0.0.1");
			Type(login, "txtPort", port);
			Type(login, "txtNick", nick);
			Click(login, "btnOk");
		}

		public static void PressEnter(Form form)
		{
			Call(form, "txtSay_KeyPress", form, new KeyPressEventArgs('\r'));
		}

		public static List<string> Users(frmMain form)
		{
			return Field<ListBox>(form, "lstUsers").Items.Cast<string>().ToList();
		}

		public static void Select(frmMain form, params string[] nicks)
		{
			ListBox users = Field<ListBox>(form, "lstUsers");
			users.ClearSelected();
			foreach (string nick in nicks)
				users.SetSelected(users.Items.IndexOf(nick), true);
		}

		public static string RoomText(frmMain form)
		{
			return Field<RichTextBox>(form, "richTextRoom").Text;
		}

		public static void WaitForText(frmMain form, string text)
		{
			WaitFor(() => RoomText(form).Contains(text), "room text \"" + text + "\"");
		}

		public static ArrayList OpenForms
		{
			get { return Field<ArrayList>(typeof(frmMain), "sOpenForms"); }
		}
	}
}
