/*
 * Shows a private chat with one nick in a window that registers itself in a static nick-to-window
 * table and subscribes to the shared IRC events for private messages, notices and ISON replies.
 * Every open window gets every such event, so each keeps only messages whose decoded sender is its
 * own nick, and appends them to a read-only log. Text sent by button or Enter goes out through
 * ChatManager and is echoed the same way. A timer polls ISON, and an empty reply for this window
 * reports the user gone. Closing or disposing removes the table entry and the subscriptions.
 */
#region Usings
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Sharkbite.Irc;
using ZaltaRio.IRCil.Engine;
using ZaltaRio.IRCil.Engine.Win32;
using Win32 = ZaltaRio.IRCil.Engine.Win32;
#endregion

namespace ZaltaRio.IRCil.Gui
{
	/// <summary>
	/// Summary description for PrivateChat.
	/// </summary>
	public class frmPrivateChat : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtSay;
		private System.Windows.Forms.Button btnSayPrivate;
		private System.Windows.Forms.RichTextBox richTextPrivate;
		private System.Windows.Forms.Timer timerIsOnCheck;
		private System.Windows.Forms.ComboBox cmbIcons;
		private System.ComponentModel.IContainer components;
		
		
		
		/// <summary>
		/// The window registers before it shows the opening message. Hashtable.Add throws on a nick
		/// already in the table, so a second window for a registered nick fails here.
		/// </summary>
		public frmPrivateChat(string otherNick, UserInfo info, string msg)
		{
			InitializeComponent();
			mOtherNick = otherNick;
			mAllOtherNicks.Add(mOtherNick, this);
			RegisterToEvents();

            PrivateHandler(info, msg);
			this.Text += mOtherNick;

			try
			{
				//Flahses the task bar button continusly for few times
				Win32Api.MessageBeep(Win32.SoundType.MB_OK);
				FLASHWINFO fInfo = new FLASHWINFO();
				
				// FLASHWINFO with a 32-bit handle is 20 bytes. Flags 15 combine FLASHW_ALL and
				// FLASHW_TIMERNOFG, which flash the caption and taskbar button until the window
				// comes to the foreground. A zero timeout uses the cursor blink rate.
				fInfo.cbSize = 20;
				fInfo.hwnd = Handle;
				fInfo.dwFlags = 15;
				fInfo.uCount = 180;
				fInfo.dwTimeout = 0;
				
				Win32Api.FlashWindowEx(ref fInfo);
			}
			catch
			{
			}


		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

				// Closed does the same steps. Repeating them has no further effect, since Remove
				// of an absent key and -= of a handler that is not subscribed both do nothing.
				mAllOtherNicks.Remove(mOtherNick);
				UnRegisterToEvents();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmPrivateChat));
            this.txtSay = new System.Windows.Forms.TextBox();
            this.btnSayPrivate = new System.Windows.Forms.Button();
            this.richTextPrivate = new System.Windows.Forms.RichTextBox();
            this.timerIsOnCheck = new System.Windows.Forms.Timer(this.components);
            this.cmbIcons = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // txtSay
            // 
            this.txtSay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSay.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(177)));
            this.txtSay.Location = new System.Drawing.Point(112, 256);
            this.txtSay.Name = "txtSay";
            this.txtSay.Size = new System.Drawing.Size(312, 26);
            this.txtSay.TabIndex = 29;
            this.txtSay.Text = "";
            this.txtSay.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSay_KeyPress);
            // 
            // btnSayPrivate
            // 
            this.btnSayPrivate.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnSayPrivate.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(190)), ((System.Byte)(189)));
            this.btnSayPrivate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSayPrivate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(177)));
            this.btnSayPrivate.Location = new System.Drawing.Point(16, 256);
            this.btnSayPrivate.Name = "btnSayPrivate";
            this.btnSayPrivate.Size = new System.Drawing.Size(80, 32);
            this.btnSayPrivate.TabIndex = 31;
            this.btnSayPrivate.Text = "&שלח";
            this.btnSayPrivate.Click += new System.EventHandler(this.btnSayPrivate_Click);
            // 
            // richTextPrivate
            // 
            this.richTextPrivate.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextPrivate.Location = new System.Drawing.Point(8, 16);
            this.richTextPrivate.Name = "richTextPrivate";
            this.richTextPrivate.ReadOnly = true;
            this.richTextPrivate.Size = new System.Drawing.Size(432, 232);
            this.richTextPrivate.TabIndex = 32;
            this.richTextPrivate.Text = "";
            this.richTextPrivate.TextChanged += new System.EventHandler(this.richTextPrivate_TextChanged);
            // 
            // timerIsOnCheck
            // 
            this.timerIsOnCheck.Enabled = true;
            this.timerIsOnCheck.Interval = 15000;
            this.timerIsOnCheck.Tick += new System.EventHandler(this.timerIsOnCheck_Tick);
            // 
            // cmbIcons
            // 
            this.cmbIcons.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.cmbIcons.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbIcons.Location = new System.Drawing.Point(112, 296);
            this.cmbIcons.MaxDropDownItems = 10;
            this.cmbIcons.Name = "cmbIcons";
            this.cmbIcons.Size = new System.Drawing.Size(176, 21);
            this.cmbIcons.TabIndex = 48;
            this.cmbIcons.SelectedIndexChanged += new System.EventHandler(this.cmbIcons_SelectedIndexChanged);
            // 
            // frmPrivateChat
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(9)), ((System.Byte)(74)), ((System.Byte)(92)));
            this.ClientSize = new System.Drawing.Size(448, 325);
            this.Controls.Add(this.cmbIcons);
            this.Controls.Add(this.richTextPrivate);
            this.Controls.Add(this.btnSayPrivate);
            this.Controls.Add(this.txtSay);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmPrivateChat";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.Text = "פרטית : ";
            this.Load += new System.EventHandler(this.frmPrivateChat_Load);
            this.Closed += new System.EventHandler(this.frmPrivateChat_Closed);
            this.ResumeLayout(false);

		}
		#endregion

		#region Property Access
		/// <summary>
		/// Returns the live static table, keyed by nick with the window as value, not a copy.
		/// </summary>
		public static Hashtable NicksInPrivateWindow
		{
			get{return mAllOtherNicks;}
		}
		#endregion

		#region Events Handling
				
		public void RegisterToEvents()
		{
			ChatManager.Instance.IRCEvents.OnPrivate += new PrivateMessageEventHandler(this.PrivateHandler);
			ChatManager.Instance.IRCEvents.OnPrivateNotice += new PrivateNoticeEventHandler(this.PrivateHandler);
			ChatManager.Instance.IRCEvents.OnIson += new IsonEventHandler(this.IsOnHandler);
		}

		public void UnRegisterToEvents()
		{
			// Removing with a new delegate works because delegates compare equal by target and
			// method.
			ChatManager.Instance.IRCEvents.OnPrivate -= new PrivateMessageEventHandler(this.PrivateHandler);
			ChatManager.Instance.IRCEvents.OnPrivateNotice -= new PrivateNoticeEventHandler(this.PrivateHandler);
			ChatManager.Instance.IRCEvents.OnIson -= new IsonEventHandler(this.IsOnHandler);
		}
		#endregion

		#region Helper Procedures
		/// <summary>
		/// Only warns; the callers go on to send either way.
		/// </summary>
		private void CheckConnection()
		{
			if (!ChatManager.Instance.Connected)
			{
				MessageBox.Show(this,"נותקת מהשרת - אתחל את הצ'אט","שגיאה",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}
		#endregion

		#region PrivateChat Handler
		/// <summary>
		/// Every open window gets every private message, so each one keeps only those from its own
		/// nick. An exception drops the message and is written to the console.
		/// </summary>
		private void PrivateHandler(UserInfo info, string msg)
		{
			try
			{
				if (ChatManager.Instance.CurrentAdaptor.DecodeMessage(msg).Length>0 && ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick)==mOtherNick)
				{
					msg = ChatManager.Instance.CurrentAdaptor.DecodeMessage(msg);

					if(msg.Length <1)
					{
						msg = Environment.NewLine;	
					}

					// AppendText takes the current SelectionFont, so the nick prefix, e.g. "dan ->
					// ", is written bold italic. The font is then reset before the message text is
					// added.
					richTextPrivate.SelectionFont = new Font(richTextPrivate.SelectionFont.FontFamily, richTextPrivate.SelectionFont.Size, FontStyle.Bold | FontStyle.Italic);
					richTextPrivate.AppendText(ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick) + " -> ");
					richTextPrivate.SelectionFont = new Font(richTextPrivate.SelectionFont.FontFamily, richTextPrivate.SelectionFont.Size, FontStyle.Regular);
					richTextPrivate.AppendText(msg + Environment.NewLine);
							
					// Form.Focused is false while a child control has focus, so the input box and
					// button are checked too. The beep and flash run only when none of them is
					// focused.
					try
					{
						//Flahses the task bar button continusly for few times
						if (!Focused && (	!txtSay.Focused && 
											!btnSayPrivate.Focused))
						{
							Win32Api.MessageBeep(Win32.SoundType.MB_OK);
							FLASHWINFO fInfo = new FLASHWINFO();
				
							fInfo.cbSize = 20;
							fInfo.hwnd = Handle;
							fInfo.dwFlags = 15;
							fInfo.uCount = 180;
							fInfo.dwTimeout = 0;
				
							Win32Api.FlashWindowEx(ref fInfo);
						}
					}
					catch
					{
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}
		#endregion

		#region IsOnCheck

		#region Members
		private string mOtherNick;
		private bool mRequestingNick = false;
		/// <summary>
		/// Replies to earlier ISON requests, other windows', that come before this window's own.
		/// </summary>
		private int mIsOnRepliesAhead = 0;
		#endregion

		private void IsOnHandler(string nick)
		{
			try
			{
				// The server answers in the order asked: replies to earlier requests are not this
				// window's.
				if (mIsOnRepliesAhead > 0)
				{
					mIsOnRepliesAhead--;
					return;
				}

				// An empty ISON reply means the nick is not online. The notice is written once and
				// the timer stops, so no further checks are made.
				if (nick==String.Empty && mRequestingNick)
				{
					richTextPrivate.AppendText(Environment.NewLine + "המשתמש לא נמצא בצ'ט." + Environment.NewLine + Environment.NewLine);
					timerIsOnCheck.Enabled = false;
				}

				// Cleared on this window's own reply, so only that reply can report the nick gone.
				mRequestingNick = false;
			}
			catch
			{
			}
		}

		private void timerIsOnCheck_Tick(object sender, System.EventArgs e)
		{
			// The value from IsNickOn is taken as the count of replies due before this window's
			// own. For example, 2 makes IsOnHandler skip two replies and act on the third.
			mIsOnRepliesAhead = ChatManager.Instance.IsNickOn(mOtherNick);
			mRequestingNick = true;
		}
		#endregion

		#region Sending message

		private void btnSayPrivate_Click(object sender, System.EventArgs e)
		{
			CheckConnection();

			if (txtSay.Text.Length > 0)
			{
				ChatManager.Instance.SendPrivateMessage(mOtherNick, txtSay.Text);

				richTextPrivate.SelectionFont = new Font(richTextPrivate.SelectionFont.FontFamily, richTextPrivate.SelectionFont.Size, FontStyle.Bold | FontStyle.Italic);
				richTextPrivate.AppendText(ChatManager.Instance.CurrentAdaptor.DecodeNick(ChatManager.Instance.CurrentNick) + " -> ");
				richTextPrivate.SelectionFont = new Font(richTextPrivate.SelectionFont.FontFamily, richTextPrivate.SelectionFont.Size, FontStyle.Regular);
				richTextPrivate.AppendText(txtSay.Text + Environment.NewLine);

				txtSay.Clear();
			}
		}

		private void txtSay_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(e.KeyChar == (char)Keys.Enter)
			{
				// Marking Enter as handled keeps the text box from processing that character. The
				// send steps below match btnSayPrivate_Click.
				e.Handled=true;
				CheckConnection();

				if (txtSay.Text.Length > 0)
				{
					ChatManager.Instance.SendPrivateMessage(mOtherNick, txtSay.Text);

					richTextPrivate.SelectionFont = new Font(richTextPrivate.SelectionFont.FontFamily, richTextPrivate.SelectionFont.Size, FontStyle.Bold | FontStyle.Italic);
					richTextPrivate.AppendText(ChatManager.Instance.CurrentAdaptor.DecodeNick(ChatManager.Instance.CurrentNick) + " -> ");
					richTextPrivate.SelectionFont = new Font(richTextPrivate.SelectionFont.FontFamily, richTextPrivate.SelectionFont.Size, FontStyle.Regular);
					richTextPrivate.AppendText(txtSay.Text + Environment.NewLine);

					txtSay.Clear();
				}
			}
		}
		#endregion
		#region Misc

		private void richTextPrivate_TextChanged(object sender, System.EventArgs e)
		{
			int iMin = 0, iMax = 0;
			Win32Api.GetScrollRange(richTextPrivate.Handle, (int)ScrollBarType.Vertical, out iMin, out iMax);  
			// Message 1246 is EM_SETSCROLLPOS. Scrolling to the range maximum minus the control
			// height shows the last page: iMax 900 and height 232 give y 668.
			Win32Api.SendMessage(richTextPrivate.Handle, 1246, 0, new POINT(0,iMax-richTextPrivate.Height));
		}

		private static Hashtable mAllOtherNicks = new Hashtable();
		private void frmPrivateChat_Closed(object sender, System.EventArgs e)
		{
			mAllOtherNicks.Remove(mOtherNick);
			UnRegisterToEvents();
		}

		#endregion

		private void frmPrivateChat_Load(object sender, System.EventArgs e)
		{
			cmbIcons.Items.AddRange(ChatManager.Instance.CurrentAdaptor.IconList);
		}

		private void cmbIcons_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// This fires only when the selection changes, so picking the same icon twice in a row
			// appends it once.
			txtSay.AppendText(cmbIcons.Text);
		}


	}
}
