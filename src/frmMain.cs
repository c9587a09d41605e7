/*
 * The main window of a Hebrew, right-to-left IRC chat client, and the program's entry point. Main
 * runs the login flow, waits for the shared ChatManager to be ready, then opens a window for the
 * default room. Each window subscribes its handlers to the shared IRCEvents in its constructor and
 * drops them in Dispose; the handlers decode nicks and text through the current adaptor and append
 * them to the room's rich text box, the room-specific ones only for the window's own room. The
 * static sOpenForms list counts open windows: when the last one leaves, EndApplicationCleanUp
 * stops the shared connection timer, disconnects and exits.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using Sharkbite.Irc;
using ZaltaRio.IRCil.Engine;
using ZaltaRio.IRCil.Engine.Win32;

namespace ZaltaRio.IRCil.Gui
{
	/// <summary>
	/// The application's main form.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		#region Fields
		
		/// <summary>
		/// An array list of all open forms in application.
		/// </summary>
		private static System.Collections.ArrayList sOpenForms = new ArrayList();
		/// <summary>
		/// Timer that periodically checks the connection to the server.
		/// </summary>
		private static System.Threading.Timer sConnectionCheckTimer =  new System.Threading.Timer(new TimerCallback(CheckConnectionHandler),null,System.Threading.Timeout.Infinite,System.Threading.Timeout.Infinite);

		/// <summary>
		/// One row per channel, with sub-items in column order topic, count, name;
		/// EnterRoomInCurrent and menuItemEnterInNew read the room name from SubItems[2].
		/// </summary>
		private System.Windows.Forms.ListView lstRooms;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private System.Windows.Forms.ColumnHeader columnHeaderCount;
		private System.Windows.Forms.ColumnHeader columnHeaderTopic;
		/// <summary>
		/// Holds decoded nicks of the current room; Contains checks in NamesHandler and JoinHandler
		/// keep each nick once, and multi-select lets the private, whois and ignore buttons act on
		/// several users at once.
		/// </summary>
		private System.Windows.Forms.ListBox lstUsers;
		private System.Windows.Forms.Button btnSayToRoom;
		private System.Windows.Forms.TextBox txtSay;
		private System.Windows.Forms.Button btnSayPrivate;
		private System.Windows.Forms.RichTextBox richTextRoom;
		private System.Windows.Forms.Button btnWhoIs;
		private System.Windows.Forms.Button btnChangeTopic;
		private System.Windows.Forms.Button btnIsOn;
		private System.Windows.Forms.Button btnChangeNick;
		private System.Windows.Forms.TextBox txtTopic;
		private System.Windows.Forms.TextBox txtIsOn;
		private System.Windows.Forms.TextBox txtNewNick;
		/// <summary>
		/// When unchecked, the gray join, part, topic, nick and quit lines are not written.
		/// </summary>
		private System.Windows.Forms.CheckBox chkSystemMessages;
		private System.Windows.Forms.Button btnIgnore;
		private System.Windows.Forms.Button btnUnIgnore;
		private System.Windows.Forms.TextBox txtCurrRoom;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// When checked, a private message from a nick not yet in
		/// frmPrivateChat.NicksInPrivateWindow opens a new frmPrivateChat.
		/// </summary>
		private System.Windows.Forms.CheckBox chkPrivateForms;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.ToolTip toolTipMain;
		private System.Windows.Forms.ContextMenu contextMenuRooms;
		private System.Windows.Forms.MenuItem menuItemEnterInCurrent;
		private System.Windows.Forms.MenuItem menuItemEnterInNew;
		private System.Windows.Forms.ComboBox cmbIcons;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The current room the user is in.
		/// </summary>
		private string mCurrentRoomName;
		/// <summary>
		/// Indicates if the user is requesting a nick.
		/// </summary>
		private bool mRequestingNick = false;
		/// <summary>
		/// Replies to earlier ISON requests, other windows', that come before this window's own.
		/// </summary>
		private int mIsOnRepliesAhead = 0;
		/// <summary>
		/// An array list of all connected channels
		/// </summary>
		private System.Collections.ArrayList mChannels = new ArrayList();
		/// <summary>
		/// An array list of all the nicks that the user chooses to ignore.
		/// </summary>
		private System.Collections.ArrayList mNicksToIgnore = new ArrayList();
		/// <summary>
		/// The splash form that being shown when the main form is being loaded.
		/// </summary>
		private frmSplash mSplash = null;
		/// <summary>
		/// Delegate for showing the main form.
		/// </summary>
		private delegate void BringOnChat();
		/// <summary>
		/// Indicates if the main form is shown or not.
		/// </summary>
		private bool mMainFormOn = false;
		/// <summary>
		/// Delegate for showing the login form.
		/// </summary>
		private delegate bool  LoginChat();
		/// <summary>
		/// Delegate for opening a new private form.
		/// </summary>
		private delegate void OpenNewPrivateFormFromMainThread(string otherNick, UserInfo info, string msg);

		#endregion Fields
		
		#region Constructor
		
		/// <summary>
		/// The constructor of the form, initializes the components,
		/// registers to the inner events of Sharkbite, lists the channels and joins the room.
		/// </summary>
		public frmMain() : this("כניסה")
		{
		}

		/// <summary>
		/// Handlers are registered before ListChannels and JoinRoom are sent, so the List and Names
		/// replies those requests bring can reach this window.
		/// </summary>
		public frmMain(string room)
		{
			InitializeComponent();
			// Set before the handle exists: under Mono, changing it in Load recreates the handle
			// and leaves the form without one, so Invoke fails.
			this.ShowInTaskbar = false;
			RegisterToEvents();
			this.mCurrentRoomName = room;
			ChatManager.Instance.ListChannels();
			ChatManager.Instance.JoinRoom(this.mCurrentRoomName);
		}

		#endregion Constructor

		#region Methods

		/// <summary>
		/// Releases the designer components, then detaches this window from the shared IRC events
		/// before the base form is disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// Closing the window and NickErrorHandler's Dispose both come here: a window that
				// is gone gets no more events.
				UnRegisterToEvents();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds and lays out every control and wires their events to the handlers below; the
		/// form's Load and Closed events are wired last.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.lstRooms = new System.Windows.Forms.ListView();
			this.columnHeaderTopic = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderCount = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.contextMenuRooms = new System.Windows.Forms.ContextMenu();
			this.menuItemEnterInCurrent = new System.Windows.Forms.MenuItem();
			this.menuItemEnterInNew = new System.Windows.Forms.MenuItem();
			this.lstUsers = new System.Windows.Forms.ListBox();
			this.btnSayToRoom = new System.Windows.Forms.Button();
			this.txtSay = new System.Windows.Forms.TextBox();
			this.btnSayPrivate = new System.Windows.Forms.Button();
			this.richTextRoom = new System.Windows.Forms.RichTextBox();
			this.btnWhoIs = new System.Windows.Forms.Button();
			this.btnChangeTopic = new System.Windows.Forms.Button();
			this.btnIsOn = new System.Windows.Forms.Button();
			this.btnChangeNick = new System.Windows.Forms.Button();
			this.txtTopic = new System.Windows.Forms.TextBox();
			this.txtIsOn = new System.Windows.Forms.TextBox();
			this.txtNewNick = new System.Windows.Forms.TextBox();
			this.chkSystemMessages = new System.Windows.Forms.CheckBox();
			this.btnIgnore = new System.Windows.Forms.Button();
			this.btnUnIgnore = new System.Windows.Forms.Button();
			this.txtCurrRoom = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.chkPrivateForms = new System.Windows.Forms.CheckBox();
			this.lblTitle = new System.Windows.Forms.Label();
			this.toolTipMain = new System.Windows.Forms.ToolTip(this.components);
			this.cmbIcons = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// lstRooms
			// 
			this.lstRooms.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeaderTopic,
																					   this.columnHeaderCount,
																					   this.columnHeaderName});
			this.lstRooms.ContextMenu = this.contextMenuRooms;
			this.lstRooms.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.lstRooms.ForeColor = System.Drawing.Color.DimGray;
			this.lstRooms.FullRowSelect = true;
			this.lstRooms.GridLines = true;
			this.lstRooms.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstRooms.Location = new System.Drawing.Point(8, 8);
			this.lstRooms.MultiSelect = false;
			this.lstRooms.Name = "lstRooms";
			this.lstRooms.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.lstRooms.Size = new System.Drawing.Size(328, 136);
			this.lstRooms.Sorting = System.Windows.Forms.SortOrder.Descending;
			this.lstRooms.TabIndex = 11;
			this.lstRooms.View = System.Windows.Forms.View.Details;
			this.lstRooms.DoubleClick += new System.EventHandler(this.lstRooms_DoubleClick);
			// 
			// columnHeaderTopic
			// 
			this.columnHeaderTopic.Text = "נושא";
			this.columnHeaderTopic.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeaderTopic.Width = 130;
			// 
			// columnHeaderCount
			// 
			this.columnHeaderCount.Text = "משתמשים";
			this.columnHeaderCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeaderCount.Width = 30;
			// 
			// columnHeaderName
			// 
			this.columnHeaderName.Text = "שם החדר";
			this.columnHeaderName.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeaderName.Width = 150;
			// 
			// contextMenuRooms
			// 
			this.contextMenuRooms.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuItemEnterInCurrent,
																							 this.menuItemEnterInNew});
			this.contextMenuRooms.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			// 
			// menuItemEnterInCurrent
			// 
			this.menuItemEnterInCurrent.Index = 0;
			this.menuItemEnterInCurrent.Text = "כנס בחלון נוכחי";
			this.menuItemEnterInCurrent.Click += new System.EventHandler(this.menuItemEnterInCurrent_Click);
			// 
			// menuItemEnterInNew
			// 
			this.menuItemEnterInNew.Index = 1;
			this.menuItemEnterInNew.Text = "כנס בחלון חדש";
			this.menuItemEnterInNew.Click += new System.EventHandler(this.menuItemEnterInNew_Click);
			// 
			// lstUsers
			// 
			this.lstUsers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.lstUsers.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(179)), ((System.Byte)(218)), ((System.Byte)(213)));
			this.lstUsers.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.lstUsers.ForeColor = System.Drawing.Color.DimGray;
			this.lstUsers.ItemHeight = 16;
			this.lstUsers.Location = new System.Drawing.Point(8, 160);
			this.lstUsers.Name = "lstUsers";
			this.lstUsers.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.lstUsers.ScrollAlwaysVisible = true;
			this.lstUsers.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstUsers.Size = new System.Drawing.Size(328, 180);
			this.lstUsers.TabIndex = 12;
			// 
			// btnSayToRoom
			// 
			this.btnSayToRoom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnSayToRoom.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(69)), ((System.Byte)(179)), ((System.Byte)(178)));
			this.btnSayToRoom.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSayToRoom.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.btnSayToRoom.Location = new System.Drawing.Point(448, 472);
			this.btnSayToRoom.Name = "btnSayToRoom";
			this.btnSayToRoom.Size = new System.Drawing.Size(80, 32);
			this.btnSayToRoom.TabIndex = 2;
			this.btnSayToRoom.Text = "ל&חדר";
			this.toolTipMain.SetToolTip(this.btnSayToRoom, "שלח/י את ההודעה לחדר כולו");
			this.btnSayToRoom.Click += new System.EventHandler(this.btnSayToRoom_Click);
			// 
			// txtSay
			// 
			this.txtSay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtSay.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.txtSay.Location = new System.Drawing.Point(544, 472);
			this.txtSay.Name = "txtSay";
			this.txtSay.Size = new System.Drawing.Size(304, 26);
			this.txtSay.TabIndex = 1;
			this.txtSay.Text = "";
			this.txtSay.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSay_KeyPress);
			// 
			// btnSayPrivate
			// 
			this.btnSayPrivate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnSayPrivate.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(69)), ((System.Byte)(179)), ((System.Byte)(178)));
			this.btnSayPrivate.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSayPrivate.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.btnSayPrivate.Location = new System.Drawing.Point(352, 472);
			this.btnSayPrivate.Name = "btnSayPrivate";
			this.btnSayPrivate.Size = new System.Drawing.Size(80, 32);
			this.btnSayPrivate.TabIndex = 3;
			this.btnSayPrivate.Text = "ל&פרטי";
			this.toolTipMain.SetToolTip(this.btnSayPrivate, "שלח/י הודעה פרטית למשתמש/ת הנבחר/ת");
			this.btnSayPrivate.Click += new System.EventHandler(this.btnSayPrivate_Click);
			// 
			// richTextRoom
			// 
			this.richTextRoom.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.richTextRoom.AutoWordSelection = true;
			this.richTextRoom.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.richTextRoom.Location = new System.Drawing.Point(352, 72);
			this.richTextRoom.Name = "richTextRoom";
			this.richTextRoom.ReadOnly = true;
			this.richTextRoom.Size = new System.Drawing.Size(496, 392);
			this.richTextRoom.TabIndex = 32;
			this.richTextRoom.Text = "";
			this.richTextRoom.TextChanged += new System.EventHandler(this.richTextRoom_TextChanged);
			// 
			// btnWhoIs
			// 
			this.btnWhoIs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnWhoIs.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(122)), ((System.Byte)(200)), ((System.Byte)(200)));
			this.btnWhoIs.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnWhoIs.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.btnWhoIs.Location = new System.Drawing.Point(240, 360);
			this.btnWhoIs.Name = "btnWhoIs";
			this.btnWhoIs.Size = new System.Drawing.Size(96, 32);
			this.btnWhoIs.TabIndex = 4;
			this.btnWhoIs.Text = "&מי זה ?";
			this.toolTipMain.SetToolTip(this.btnWhoIs, "הצג מידע על המשתמש/ת");
			this.btnWhoIs.Click += new System.EventHandler(this.btnWhoIs_Click);
			// 
			// btnChangeTopic
			// 
			this.btnChangeTopic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnChangeTopic.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(122)), ((System.Byte)(200)), ((System.Byte)(200)));
			this.btnChangeTopic.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnChangeTopic.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.btnChangeTopic.Location = new System.Drawing.Point(104, 360);
			this.btnChangeTopic.Name = "btnChangeTopic";
			this.btnChangeTopic.Size = new System.Drawing.Size(120, 32);
			this.btnChangeTopic.TabIndex = 7;
			this.btnChangeTopic.Text = "&שנה נושא ל:";
			this.toolTipMain.SetToolTip(this.btnChangeTopic, "שנה/י את נושא החדר ל ...");
			this.btnChangeTopic.Click += new System.EventHandler(this.btnChangeTopic_Click);
			// 
			// btnIsOn
			// 
			this.btnIsOn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnIsOn.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(190)), ((System.Byte)(189)));
			this.btnIsOn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnIsOn.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.btnIsOn.Location = new System.Drawing.Point(104, 408);
			this.btnIsOn.Name = "btnIsOn";
			this.btnIsOn.Size = new System.Drawing.Size(120, 32);
			this.btnIsOn.TabIndex = 9;
			this.btnIsOn.Text = "&האם נמצא ?";
			this.toolTipMain.SetToolTip(this.btnIsOn, "בדוק האם משתמש/ת נמצא/ת בצ'ט");
			this.btnIsOn.Click += new System.EventHandler(this.btnIsOn_Click);
			// 
			// btnChangeNick
			// 
			this.btnChangeNick.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnChangeNick.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(69)), ((System.Byte)(179)), ((System.Byte)(178)));
			this.btnChangeNick.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnChangeNick.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.btnChangeNick.Location = new System.Drawing.Point(104, 448);
			this.btnChangeNick.Name = "btnChangeNick";
			this.btnChangeNick.Size = new System.Drawing.Size(120, 32);
			this.btnChangeNick.TabIndex = 11;
			this.btnChangeNick.Text = "שנה &כינוי ל:";
			this.toolTipMain.SetToolTip(this.btnChangeNick, "שנה את הכינוי לכינוי חדש");
			this.btnChangeNick.Click += new System.EventHandler(this.btnChangeNick_Click);
			// 
			// txtTopic
			// 
			this.txtTopic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.txtTopic.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.txtTopic.Location = new System.Drawing.Point(8, 360);
			this.txtTopic.Name = "txtTopic";
			this.txtTopic.Size = new System.Drawing.Size(88, 26);
			this.txtTopic.TabIndex = 8;
			this.txtTopic.Text = "";
			// 
			// txtIsOn
			// 
			this.txtIsOn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.txtIsOn.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.txtIsOn.Location = new System.Drawing.Point(8, 408);
			this.txtIsOn.Name = "txtIsOn";
			this.txtIsOn.Size = new System.Drawing.Size(88, 26);
			this.txtIsOn.TabIndex = 10;
			this.txtIsOn.Text = "";
			// 
			// txtNewNick
			// 
			this.txtNewNick.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.txtNewNick.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.txtNewNick.Location = new System.Drawing.Point(8, 448);
			this.txtNewNick.Name = "txtNewNick";
			this.txtNewNick.Size = new System.Drawing.Size(88, 26);
			this.txtNewNick.TabIndex = 12;
			this.txtNewNick.Text = "";
			// 
			// chkSystemMessages
			// 
			this.chkSystemMessages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkSystemMessages.Checked = true;
			this.chkSystemMessages.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkSystemMessages.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(122)), ((System.Byte)(200)), ((System.Byte)(200)));
			this.chkSystemMessages.Location = new System.Drawing.Point(216, 504);
			this.chkSystemMessages.Name = "chkSystemMessages";
			this.chkSystemMessages.Size = new System.Drawing.Size(112, 24);
			this.chkSystemMessages.TabIndex = 13;
			this.chkSystemMessages.Text = "הצג הודעות מערכת";
			this.toolTipMain.SetToolTip(this.chkSystemMessages, "הצג הודעות מערכת באפור");
			// 
			// btnIgnore
			// 
			this.btnIgnore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnIgnore.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(94)), ((System.Byte)(190)), ((System.Byte)(189)));
			this.btnIgnore.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnIgnore.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.btnIgnore.Location = new System.Drawing.Point(240, 408);
			this.btnIgnore.Name = "btnIgnore";
			this.btnIgnore.Size = new System.Drawing.Size(96, 32);
			this.btnIgnore.TabIndex = 5;
			this.btnIgnore.Text = "ה&תעלם";
			this.toolTipMain.SetToolTip(this.btnIgnore, "התעלם/י מהמשתמש/ת הנבחר/ת");
			this.btnIgnore.Click += new System.EventHandler(this.btnIgnore_Click);
			// 
			// btnUnIgnore
			// 
			this.btnUnIgnore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnUnIgnore.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(69)), ((System.Byte)(179)), ((System.Byte)(178)));
			this.btnUnIgnore.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnUnIgnore.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.btnUnIgnore.Location = new System.Drawing.Point(240, 448);
			this.btnUnIgnore.Name = "btnUnIgnore";
			this.btnUnIgnore.Size = new System.Drawing.Size(96, 32);
			this.btnUnIgnore.TabIndex = 6;
			this.btnUnIgnore.Text = "&אל תתעלם";
			this.toolTipMain.SetToolTip(this.btnUnIgnore, "בטל/י התעלמות מהמשתמש/ת הנבחר/ת");
			this.btnUnIgnore.Click += new System.EventHandler(this.btnUnIgnore_Click);
			// 
			// txtCurrRoom
			// 
			this.txtCurrRoom.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(179)), ((System.Byte)(218)), ((System.Byte)(213)));
			this.txtCurrRoom.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.txtCurrRoom.Location = new System.Drawing.Point(352, 40);
			this.txtCurrRoom.Name = "txtCurrRoom";
			this.txtCurrRoom.ReadOnly = true;
			this.txtCurrRoom.Size = new System.Drawing.Size(136, 26);
			this.txtCurrRoom.TabIndex = 15;
			this.txtCurrRoom.Text = "";
			// 
			// label3
			// 
			this.label3.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(122)), ((System.Byte)(200)), ((System.Byte)(200)));
			this.label3.Location = new System.Drawing.Point(432, 16);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 16);
			this.label3.TabIndex = 45;
			this.label3.Text = "חדר נוכחי:";
			// 
			// chkPrivateForms
			// 
			this.chkPrivateForms.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkPrivateForms.Checked = true;
			this.chkPrivateForms.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkPrivateForms.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(122)), ((System.Byte)(200)), ((System.Byte)(200)));
			this.chkPrivateForms.Location = new System.Drawing.Point(24, 504);
			this.chkPrivateForms.Name = "chkPrivateForms";
			this.chkPrivateForms.Size = new System.Drawing.Size(168, 24);
			this.chkPrivateForms.TabIndex = 14;
			this.chkPrivateForms.Text = "הצג שיחות פרטיות בחלון נפרד";
			this.toolTipMain.SetToolTip(this.chkPrivateForms, "הקפץ חלונית שיחה פרטית בכל פעם שמתקפלת פניה בפרטי");
			// 
			// lblTitle
			// 
			this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblTitle.Font = new System.Drawing.Font("Arial", 27.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.lblTitle.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.lblTitle.Location = new System.Drawing.Point(584, 16);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(200, 48);
			this.lblTitle.TabIndex = 46;
			this.lblTitle.Text = "IRCil .Net";
			// 
			// cmbIcons
			// 
			this.cmbIcons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmbIcons.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbIcons.Location = new System.Drawing.Point(352, 512);
			this.cmbIcons.MaxDropDownItems = 10;
			this.cmbIcons.Name = "cmbIcons";
			this.cmbIcons.Size = new System.Drawing.Size(176, 21);
			this.cmbIcons.TabIndex = 47;
			this.cmbIcons.SelectedIndexChanged += new System.EventHandler(this.cmbIcons_SelectedIndexChanged);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(9)), ((System.Byte)(74)), ((System.Byte)(92)));
			this.ClientSize = new System.Drawing.Size(856, 541);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.cmbIcons,
																		  this.lblTitle,
																		  this.chkPrivateForms,
																		  this.label3,
																		  this.txtCurrRoom,
																		  this.btnUnIgnore,
																		  this.btnIgnore,
																		  this.chkSystemMessages,
																		  this.txtNewNick,
																		  this.txtIsOn,
																		  this.txtTopic,
																		  this.btnChangeNick,
																		  this.btnIsOn,
																		  this.btnChangeTopic,
																		  this.btnWhoIs,
																		  this.richTextRoom,
																		  this.btnSayPrivate,
																		  this.btnSayToRoom,
																		  this.txtSay,
																		  this.lstUsers,
																		  this.lstRooms});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmMain";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "IRCil .Net ";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.Closed += new System.EventHandler(this.frmMain_Closed);
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Login runs before any message loop; Application.Run() with no form keeps the loop alive
		/// regardless of which windows close, so the process ends only through Application.Exit.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// On success LoginChatHandler has already created and shown the first room window.
			bool loginDialogResult = LoginChatHandler();
			if (loginDialogResult)
				Application.Run();
			else
				Application.Exit();
		}

		/// <summary>
		/// Handler to the Loaded event of the form.
		/// </summary>
		private void frmMain_Load(object sender, EventArgs e)
		{
			// Mono raises Load again each time the handle is recreated (ShowInTaskbar changes):
			// the window is set up once.
			if (sOpenForms.Contains(this))
				return;
			// Registers this window so frmMain_Closed and NickErrorHandler can tell when the last
			// window is gone.
			sOpenForms.Add(this);
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			this.ShowInTaskbar = false;
			// The window stays hidden behind a splash until the first List reply runs
			// BringOnChatHandler.
			Hide();
			mSplash = new frmSplash();
			this.mSplash.ShowInTaskbar = true;
			this.mSplash.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			this.mSplash.LoadingLabelEnabled = true;
			mSplash.Show();
			mSplash.BringToFront();
			mSplash.Focus();
			// Title shows the decoded current nick, server type and product version; the same
			// string is rebuilt in NickChangedHandler and btnChangeNick_Click.
			this.Text = "IRCil .Net      -      כינוי: " + ChatManager.Instance.CurrentAdaptor.DecodeNick(ChatManager.Instance.CurrentNick) + "       בשרת:   " + ChatManager.Instance.ServerType.ToString() + "       גירסה: " + Application.ProductVersion;
			// Choosing an item later appends its text to txtSay through
			// cmbIcons_SelectedIndexChanged.
			this.cmbIcons.Items.AddRange(ChatManager.Instance.CurrentAdaptor.IconList);
			// The timer is static, so each window's Load restarts it: due time 0 checks at once,
			// then every 15000 ms on a thread-pool thread.
			sConnectionCheckTimer.Change(0, 15000);
		}

		/// <summary>
		/// Handler to the Public Message events of the irc.
		/// </summary>
		/// <remarks>It is also used to Notice messages and catches all public messages from list of nicks to ignore.</remarks>
		internal void PublicHandler(UserInfo info, string chan, string msg)
		{
			try
			{
				// The ignore list holds decoded nicks, as shown in lstUsers, so the sender is
				// decoded before the lookup.
				if (!mNicksToIgnore.Contains(ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick)))
				{
					// Channels arrive encoded, so the room name is encoded for comparison;
					// messages that decode to empty are dropped.
					if (chan == ChatManager.Instance.CurrentAdaptor.EncodeChannel(this.mCurrentRoomName) && ChatManager.Instance.CurrentAdaptor.DecodeMessage(msg).Length > 0)
					{
						msg = ChatManager.Instance.CurrentAdaptor.DecodeMessage(msg);
						if (msg.Length < 1)
						{
							msg = Environment.NewLine;
						}
						// Switching SelectionFont between the two appends writes the nick prefix
						// in bold and the message text in regular style.
						this.richTextRoom.SelectionFont = new Font(richTextRoom.SelectionFont.FontFamily, richTextRoom.SelectionFont.Size, FontStyle.Bold);
						this.richTextRoom.AppendText(ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick) + " -> ");
						this.richTextRoom.SelectionFont = new Font(richTextRoom.SelectionFont.FontFamily, richTextRoom.SelectionFont.Size, FontStyle.Regular);
						this.richTextRoom.AppendText(msg + Environment.NewLine);
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are written to the console and go no further, so the event source
				// keeps delivering later events.
				Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Handler to the Private Message events of the irc.
		/// </summary>
		/// <remarks>It is also used to Notice messages and catches all private messages from list of nicks to ignore.</remarks>
		internal void PrivateHandler(UserInfo info, string msg)
		{
			try
			{
				if (!mNicksToIgnore.Contains(ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick)))
				{
					// Needs a non-empty decoded message and a non-empty sender nick.
					if (ChatManager.Instance.CurrentAdaptor.DecodeMessage(msg).Length > 0 && info.Nick.Length > 0)
					{
						// open a new form if the user wants to store private messages in different windows
						// or if the form doesn't exist.
						if (this.chkPrivateForms.Checked && !frmPrivateChat.NicksInPrivateWindow.ContainsKey(ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick)))
						{
							// The private window gets the decoded nick but the still-encoded
							// message; msg is decoded only afterwards.
							object[] args = {ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick), info, msg};
							// Invoke runs the form creation on the thread that owns this window's
							// handle and waits for it to finish.
							this.Invoke(new OpenNewPrivateFormFromMainThread(this.OpenNewPrivateFormFromMainThreadHandler), args);
						}
						msg = ChatManager.Instance.CurrentAdaptor.DecodeMessage(msg);
						if (msg.Length < 1)
						{
							msg = Environment.NewLine;
						}
						// Whether or not a private window opened, the message is also echoed here
						// in bold italic with the "פרטי מ:" prefix.
						this.richTextRoom.SelectionFont = new Font(richTextRoom.SelectionFont.FontFamily, richTextRoom.SelectionFont.Size, FontStyle.Bold | FontStyle.Italic);
						this.richTextRoom.AppendText("פרטי מ: " + ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick) + " -> ");
						this.richTextRoom.SelectionFont = new Font(richTextRoom.SelectionFont.FontFamily, richTextRoom.SelectionFont.Size, FontStyle.Regular);
						this.richTextRoom.AppendText(msg + Environment.NewLine);
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Handler to Nick Error event of the irc.
		/// </summary>
		private void NickErrorHandler(string badNick, string reason)
		{
			// The message box is owned by this window, which is still alive at this point.
			MessageBox.Show(this, "הכינוי שנבחר תפוס, נא לבחור כינוי אחר", "שגיאה", MessageBoxButtons.OK, MessageBoxIcon.Error);
			sOpenForms.Remove(this);
			// Shows the login flow again and then disposes this window. It has already been
			// removed from sOpenForms, so its later Closed handling does not count it as the last
			// open window. A cancelled login with no room window left ends the program.
			Invoke(new LoginChat(LoginChatHandler));
			// Dispose also unregisters this window's handlers, so it gets no further events.
			Dispose();
			if (sOpenForms.Count < 1)
			{
				EndApplicationCleanUp();
			}
		}

		/// <summary>
		/// Handler to List event of the irc.
		/// </summary>
		internal void ListHandler(string channel, int nickCount, string topic, bool last)
		{
			try
			{
				// The current room box is refreshed on every List reply.
				this.txtCurrRoom.Text = mCurrentRoomName;
				// Entries named "*" or with an empty name are skipped for the room list, though
				// the window is still brought on below.
				if (channel != "*" && channel.Length > 0)
				{
					// Sub-items follow the column order topic, count, decoded name.
					string[] itemArr = {topic, nickCount.ToString(), ChatManager.Instance.CurrentAdaptor.DecodeChannel(channel)};
					ListViewItem arrangedItem = new ListViewItem(itemArr);
					// mChannels is keyed by the encoded channel name; a channel already listed
					// keeps its first row when the list is sent again.
					if (!mChannels.Contains(channel))
					{
						mChannels.Add(channel);
						this.lstRooms.Items.Add(arrangedItem);
					}
				}
				// Every List reply invokes BringOnChatHandler; its mMainFormOn flag makes only the
				// first one show the window.
				Invoke(new BringOnChat(this.BringOnChatHandler));
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Handler to Names event of the irc.
		/// </summary>
		internal void NamesHandler(string channel, string[] nicks, bool last)
		{
			try
			{
				// Names replies for other rooms belong to other windows and are ignored.
				if (channel == ChatManager.Instance.CurrentAdaptor.EncodeChannel(this.mCurrentRoomName))
				{
					// Collects decoded nicks new both to this batch and to lstUsers. Example:
					// nicks {a, b, a} with b already listed adds only a, once.
					ArrayList strAr = new ArrayList();
					foreach (string s in nicks)
					{
						if (!strAr.Contains(ChatManager.Instance.CurrentAdaptor.DecodeNick(s)))
						{
							if (!lstUsers.Items.Contains(ChatManager.Instance.CurrentAdaptor.DecodeNick(s)))
							{
								strAr.Add(ChatManager.Instance.CurrentAdaptor.DecodeNick(s));
							}
						}
					}
					// All new nicks are added in one call.
					this.lstUsers.Items.AddRange((string[])strAr.ToArray(typeof(string)));
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Handler to the Join event of the irc.
		/// </summary>
		internal void JoinHandler(UserInfo info, string channel)
		{
			try
			{
				// Only joins to this window's room are shown or listed.
				if (ChatManager.Instance.CurrentAdaptor.EncodeChannel(this.mCurrentRoomName) == channel)
				{
					if (this.chkSystemMessages.Checked == true)
					{
						// Gray for the system line, then back to black for later text.
						this.richTextRoom.SelectionColor = Color.Gray;
						this.richTextRoom.AppendText(DateTime.Now + " הצטרפ/ה לחדר " + this.txtCurrRoom.Text + " : " +
							ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick) + Environment.NewLine);
						this.richTextRoom.SelectionColor = Color.Black;
					}
					// Compares the raw nick with CurrentNick, so the user's own join is announced
					// but not added to the list.
					if (info.Nick != ChatManager.Instance.CurrentNick)
					{
						if (!(this.lstUsers.Items.Contains(ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick))))
						{
							lstUsers.Items.Add(ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick));
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Handler to the Part event of the irc.
		/// </summary>
		internal void PartHandler(UserInfo info, string channel, string reason)
		{
			try
			{
				if (ChatManager.Instance.CurrentAdaptor.EncodeChannel(this.mCurrentRoomName) == channel)
				{
					if (this.chkSystemMessages.Checked == true)
					{
						this.richTextRoom.SelectionColor = Color.Gray;
						this.richTextRoom.AppendText(DateTime.Now + " עזב/ה את החדר " + this.txtCurrRoom.Text + " : " +
							ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick) + Environment.NewLine);
						this.richTextRoom.SelectionColor = Color.Black;
					}
					// Removing a nick that is not listed leaves the list unchanged.
					lstUsers.Items.Remove(ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick));
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Handler to the Topic event of the irc.
		/// </summary>
		internal void TopicHandler(UserInfo info, string channel, string topic)
		{
			try
			{
				if (this.chkSystemMessages.Checked == true)
				{
					// Only writes a gray line; the topic shown in lstRooms is not changed here.
					if (channel == ChatManager.Instance.CurrentAdaptor.EncodeChannel(this.mCurrentRoomName))
					{
						string user = ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick);
						this.richTextRoom.SelectionColor = Color.Gray;
						this.richTextRoom.AppendText(DateTime.Now + " נושא החדר שונה ל: " +
							ChatManager.Instance.CurrentAdaptor.DecodeTopic(topic) + " על ידי: " + user + Environment.NewLine);
						this.richTextRoom.SelectionColor = Color.Black;
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Handler to the NickChange event of the irc.
		/// </summary>
		internal void NickChangedHandler(UserInfo info, string newNick)
		{
			try
			{
				// Nick changes are not tied to a channel, so every window announces them, whether
				// or not the user is in its room.
				string oldName = ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick), newName = ChatManager.Instance.CurrentAdaptor.DecodeNick(newNick);
				if (this.chkSystemMessages.Checked == true)
				{
					this.richTextRoom.SelectionColor = Color.Gray;
					this.richTextRoom.AppendText(DateTime.Now + " המשתמש: " + oldName + " שינה את כינויו ל:" + newName + Environment.NewLine);
					this.richTextRoom.SelectionColor = Color.Black;
				}
				// The user's entry in this room's list follows the new nick.
				int index = this.lstUsers.Items.IndexOf(oldName);
				// IndexOf returns -1 for a nick not in this room's list, which is then left alone.
				if (index >= 0)
				{
					this.lstUsers.Items[index] = newName;
				}
				// Compares the raw new nick with CurrentNick; on a match the title is rebuilt with
				// the new nick.
				if (newNick == ChatManager.Instance.CurrentNick)
				{
					this.Text = "IRCil .Net      -      כינוי: " + ChatManager.Instance.CurrentAdaptor.DecodeNick(ChatManager.Instance.CurrentNick) + "       בשרת:   " + ChatManager.Instance.ServerType.ToString() + "       גירסה: " + Application.ProductVersion;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Handler to the Quit event of the irc.
		/// </summary>
		internal void QuitHandler(UserInfo info, string reason)
		{
			try
			{
				// Quits are not per channel: the nick is removed from this list wherever it was,
				// and the line is written in every window.
				string user = ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick);
				lstUsers.Items.Remove(ChatManager.Instance.CurrentAdaptor.DecodeNick(info.Nick));
				if (this.chkSystemMessages.Checked == true)
				{
					this.richTextRoom.SelectionColor = Color.Gray;
					this.richTextRoom.AppendText(DateTime.Now + " המשתמש: " + user + " עזב את הצ'ט. " + Environment.NewLine);
					this.richTextRoom.SelectionColor = Color.Black;
				}
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Handler to the IsOn event of the irc.
		/// </summary>
		internal void IsOnHandler(string nick)
		{
			try
			{
				// Only a reply to this window's own request is shown: the server answers in the
				// order asked, so replies to earlier requests are skipped. An empty nick means the
				// server reported no match.
				if (this.mIsOnRepliesAhead > 0)
				{
					// Example: with mIsOnRepliesAhead at 2, the first two replies bring it to 0
					// and are skipped; the third is this window's.
					this.mIsOnRepliesAhead--;
					return;
				}
				// A reply while this window has no request pending is ignored.
				if (this.mRequestingNick == true)
				{
					if (nick == string.Empty)
					{
						this.richTextRoom.AppendText(Environment.NewLine + "המשתמש המבוקש לא נמצא בצ'ט." + Environment.NewLine + Environment.NewLine);
					}
					else
					{
						nick = ChatManager.Instance.CurrentAdaptor.DecodeNick(nick);
						this.richTextRoom.AppendText(Environment.NewLine + "המשתמש: " + nick + " נמצא בצ'ט" + Environment.NewLine + Environment.NewLine);
						// The box is cleared only when the nick was found, so a missing nick stays
						// for another try.
						this.txtIsOn.Clear();
					}
					// One reply answers one request; the next reply needs another button press.
					this.mRequestingNick = false;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Handler to the Whois event of the irc.
		/// </summary>
		internal void WhoisHandler(WhoisInfo info)
		{
			// Whois replies are not tied to the asking window, so every open window appends each
			// one.
			try
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append("Nick: " + ChatManager.Instance.CurrentAdaptor.DecodeNick(info.User.Nick) + Environment.NewLine);
				sb.Append("Operator: " + info.Operator + Environment.NewLine);
				sb.Append("User: " + info.User.User + Environment.NewLine);
				sb.Append("Real Name: " + info.RealName + Environment.NewLine);
				sb.Append("Idle: " + info.IdleTime + Environment.NewLine);
				sb.Append("Host: " + info.User.Hostname + Environment.NewLine);
				sb.Append("Server: " + info.Server + Environment.NewLine);
				sb.Append("Server Description: " + info.ServerDescription);
				string text = sb.ToString() + Environment.NewLine + Environment.NewLine;
				this.richTextRoom.AppendText(Environment.NewLine + "מידע על משתמש: " + Environment.NewLine);
				this.richTextRoom.AppendText(text);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Handler to the Error event of the irc.
		/// </summary>
		internal void ErrorHandler(int code, string msg)
		{
			// The numeric code is not shown; only the message text is written.
			this.richTextRoom.AppendText(Environment.NewLine + "שגיאה: " + Environment.NewLine);
			this.richTextRoom.AppendText(msg + Environment.NewLine);
		}

		/// <summary>
		/// Registers the form's handlers to the irc events.
		/// </summary>
		private void RegisterToEvents()
		{
			// register to all events of sharkbite
			// all events from the events class
			ChatManager.Instance.IRCEvents.OnList += new Sharkbite.Irc.ListEventHandler(this.ListHandler);
			// Each window adds its own delegates to the shared IRCEvents, so all open windows
			// receive every event; UnRegisterToEvents must remove these same fifteen.
			ChatManager.Instance.IRCEvents.OnNames += new Sharkbite.Irc.NamesEventHandler(this.NamesHandler);
			ChatManager.Instance.IRCEvents.OnJoin += new Sharkbite.Irc.JoinEventHandler(this.JoinHandler);
			ChatManager.Instance.IRCEvents.OnPart +=new Sharkbite.Irc.PartEventHandler(this.PartHandler);
			ChatManager.Instance.IRCEvents.OnTopic += new Sharkbite.Irc.TopicEventHandler(this.TopicHandler);
			ChatManager.Instance.IRCEvents.OnWhois += new Sharkbite.Irc.WhoisEventHandler(this.WhoisHandler);
			ChatManager.Instance.IRCEvents.OnPublic +=new Sharkbite.Irc.PublicMessageEventHandler(this.PublicHandler);
			// Public notices share PublicHandler with public messages, as private notices share
			// PrivateHandler below.
			ChatManager.Instance.IRCEvents.OnPublicNotice += new Sharkbite.Irc.PublicNoticeEventHandler(this.PublicHandler);
			ChatManager.Instance.IRCEvents.OnPrivate += new Sharkbite.Irc.PrivateMessageEventHandler(this.PrivateHandler);
			ChatManager.Instance.IRCEvents.OnPrivateNotice += new Sharkbite.Irc.PrivateNoticeEventHandler(this.PrivateHandler);
			ChatManager.Instance.IRCEvents.OnNick +=new Sharkbite.Irc.NickEventHandler(this.NickChangedHandler);
			ChatManager.Instance.IRCEvents.OnQuit +=new Sharkbite.Irc.QuitEventHandler(this.QuitHandler);
			ChatManager.Instance.IRCEvents.OnIson +=new Sharkbite.Irc.IsonEventHandler(this.IsOnHandler);
			ChatManager.Instance.IRCEvents.OnNickError +=new Sharkbite.Irc.NickErrorEventHandler(this.NickErrorHandler);
			ChatManager.Instance.IRCEvents.OnError +=new Sharkbite.Irc.ErrorMessageEventHandler(this.ErrorHandler);
		}

		/// <summary>
		/// Drops the form's handlers from the irc events.
		/// </summary>
		private void UnRegisterToEvents()
		{
			// A new delegate for the same method and target compares equal, so -= removes the one
			// added in RegisterToEvents.
			ChatManager.Instance.IRCEvents.OnList -= new Sharkbite.Irc.ListEventHandler(this.ListHandler);
			ChatManager.Instance.IRCEvents.OnNames -= new Sharkbite.Irc.NamesEventHandler(this.NamesHandler);
			ChatManager.Instance.IRCEvents.OnJoin -= new Sharkbite.Irc.JoinEventHandler(this.JoinHandler);
			ChatManager.Instance.IRCEvents.OnPart -= new Sharkbite.Irc.PartEventHandler(this.PartHandler);
			ChatManager.Instance.IRCEvents.OnTopic -= new Sharkbite.Irc.TopicEventHandler(this.TopicHandler);
			ChatManager.Instance.IRCEvents.OnWhois -= new Sharkbite.Irc.WhoisEventHandler(this.WhoisHandler);
			ChatManager.Instance.IRCEvents.OnPublic -= new Sharkbite.Irc.PublicMessageEventHandler(this.PublicHandler);
			ChatManager.Instance.IRCEvents.OnPublicNotice -= new Sharkbite.Irc.PublicNoticeEventHandler(this.PublicHandler);
			ChatManager.Instance.IRCEvents.OnPrivate -= new Sharkbite.Irc.PrivateMessageEventHandler(this.PrivateHandler);
			ChatManager.Instance.IRCEvents.OnPrivateNotice -= new Sharkbite.Irc.PrivateNoticeEventHandler(this.PrivateHandler);
			ChatManager.Instance.IRCEvents.OnNick -= new Sharkbite.Irc.NickEventHandler(this.NickChangedHandler);
			ChatManager.Instance.IRCEvents.OnQuit -= new Sharkbite.Irc.QuitEventHandler(this.QuitHandler);
			ChatManager.Instance.IRCEvents.OnIson -= new Sharkbite.Irc.IsonEventHandler(this.IsOnHandler);
			ChatManager.Instance.IRCEvents.OnNickError -= new Sharkbite.Irc.NickErrorEventHandler(this.NickErrorHandler);
			ChatManager.Instance.IRCEvents.OnError -= new Sharkbite.Irc.ErrorMessageEventHandler(this.ErrorHandler);
		}
		
		/// <summary>
		/// Method for the delegate OpenNewPrivateFormFromMainThread.
		/// This method is needed because of this form thred doesn't support calls from other threads.
		/// </summary>
		private void OpenNewPrivateFormFromMainThreadHandler(string otherNick, UserInfo info, string msg)
		{
			// The private window receives the still-encoded message and decodes nothing here.
			frmPrivateChat privateForm = new frmPrivateChat(otherNick, info, msg);
			privateForm.Show();
		}
		
		/// <summary>
		/// Method for the delegate BringOnChat.
		/// Handles the showing of the form, when the main form is "building" itself .
		/// </summary>
		private void BringOnChatHandler()
		{
			// Guards against the repeated calls from every List reply.
			if (mMainFormOn == false)
			{
				mSplash.Close();
				// Changing ShowInTaskbar can recreate the handle and raise Load again; the
				// sOpenForms check at the top of frmMain_Load turns that into a no-op.
				this.ShowInTaskbar = true;
				this.Cursor = System.Windows.Forms.Cursors.Default;
				Show();
				Focus();
				mMainFormOn = true;
			}
		}
		
		/// <summary>
		/// Method for the delegate LoginChat.
		/// Login the user in the chat.
		/// </summary>
		private static bool LoginChatHandler()
		{
			// Splash stays up behind the modal login and through the wait for readiness.
			frmSplash waitForm = new frmSplash();
			waitForm.Show();
			frmLogin loginForm = new frmLogin();
			// ShowDialog blocks until the login closes; only OK proceeds.
			DialogResult loginDialogResult = loginForm.ShowDialog();
			// A dialog is not disposed by closing: disposing it here detaches the message boxes it
			// owned before the garbage collector finalizes them.
			loginForm.Dispose();
			if(loginDialogResult == DialogResult.OK)
			{
				int connectionTryCounter = 0;
				// Polls once a second while the connection is on but not ready; if the connection
				// goes off the loop ends and a window is opened anyway.
				while (ChatManager.Instance.IsConnectionOn && !ChatManager.Instance.IsReady)
				{
					Thread.Sleep(1000);
					// Nothing pumps messages during Sleep, so the splash is repainted by hand.
					waitForm.Refresh();
					connectionTryCounter++;
					// Every fifth second (5, 10, 15 ...) reconnects and beeps.
					if (connectionTryCounter % 5 == 0)
					{
						ChatManager.Instance.ReConnectToIrc();
						Win32Api.MessageBeep(SoundType.Asterisk);
					}
				}
				// Uses the default room; the window adds itself to sOpenForms in its Load.
				frmMain main = new frmMain();
				main.Show();
				waitForm.Close();
				return true;
			}
			else // form was cancelled or closed by the user.
			{
				waitForm.Close();
				return false;
			}
		}

		/// <summary>
		/// Checks the connection to the server.
		/// </summary>
		private static void CheckConnection()
		{
			// Runs on a timer thread from the timer and on the UI thread from the send buttons.
			if (!ChatManager.Instance.Connected)
			{
				// The timer is stopped first so later ticks do not open more message boxes while
				// this one waits.
				sConnectionCheckTimer.Change(Timeout.Infinite, Timeout.Infinite);
				// No owner window, since this can run on the timer thread.
				MessageBox.Show(null, "נותקת מהשרת - אתחל את הצ'אט", "שגיאה", MessageBoxButtons.OK, MessageBoxIcon.Error);
				EndApplicationCleanUp();
			}
		}

		/// <summary>
		/// Checks the connection to the server.
		/// </summary>
		private static void CheckConnectionHandler(object obj)
		{
			CheckConnection();
		}


		/// <summary>
		/// Ends the application, frees the memory, dissconnects and ends the application.
		/// </summary>
		private static void EndApplicationCleanUp()
		{
			// The timer is static and created once, so after this no window can restart it.
			sConnectionCheckTimer.Dispose();
			ChatManager.Instance.DisconnectFromIrc();
			Application.Exit();
		}
		
		private void EnterRoomInCurrent()
		{
			// With no row selected nothing happens.
			if (this.lstRooms.SelectedItems.Count > 0)
			{
				// Cleared so the Names reply for the new room can refill it.
				this.lstUsers.Items.Clear();
				// The old room is left before the new one is joined, by its decoded name from
				// SubItems[2].
				ChatManager.Instance.PartRoom(this.mCurrentRoomName);
				ChatManager.Instance.JoinRoom(this.lstRooms.SelectedItems[0].SubItems[2].Text);
				// Every room-specific handler compares against mCurrentRoomName, so it must follow
				// the join.
				this.mCurrentRoomName = this.lstRooms.SelectedItems[0].SubItems[2].Text;
				this.txtCurrRoom.Text = this.mCurrentRoomName;
			}
		}

		#endregion Methods

		#region Controls Button Handlers
		
		private void menuItemEnterInCurrent_Click(object sender, System.EventArgs e)
		{
			EnterRoomInCurrent();
		}

		private void menuItemEnterInNew_Click(object sender, System.EventArgs e)
		{
			if (this.lstRooms.SelectedItems.Count > 0)
			{
				// The new window joins and lists in its constructor, so this one stays in its own
				// room.
				frmMain newRoomForm = new frmMain(this.lstRooms.SelectedItems[0].SubItems[2].Text);
				newRoomForm.Show();
			}
		}

		private void btnSayToRoom_Click(object sender, System.EventArgs e)
		{
			// If the connection is gone this shows the error and ends the program before anything
			// is sent.
			CheckConnection();
			if (txtSay.Text.Length > 0)
			{
				ChatManager.Instance.SendPublicMessage(this.txtSay.Text, this.mCurrentRoomName);
				this.richTextRoom.SelectionFont = new Font(richTextRoom.SelectionFont.FontFamily, richTextRoom.SelectionFont.Size, FontStyle.Bold | FontStyle.Italic);
				// The user's own message is echoed locally with a "--> " prefix in bold italic.
				this.richTextRoom.AppendText("--> ");
				this.richTextRoom.SelectionFont = new Font(richTextRoom.SelectionFont.FontFamily, richTextRoom.SelectionFont.Size, FontStyle.Regular);
				this.richTextRoom.AppendText(this.txtSay.Text + Environment.NewLine);
				this.txtSay.Clear();
			}
		}

		private void txtSay_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Same send path as btnSayToRoom_Click, triggered by Enter in the text box.
			if (e.KeyChar == (char)Keys.Enter)
			{
				// Marking the key handled keeps the Enter character out of the text box.
				e.Handled = true;
				CheckConnection();
				if (txtSay.Text.Length > 0)
				{
					ChatManager.Instance.SendPublicMessage(this.txtSay.Text, this.mCurrentRoomName);
					this.richTextRoom.SelectionFont = new Font(richTextRoom.SelectionFont.FontFamily, richTextRoom.SelectionFont.Size, FontStyle.Bold | FontStyle.Italic);
					this.richTextRoom.AppendText("--> ");
					this.richTextRoom.SelectionFont = new Font(richTextRoom.SelectionFont.FontFamily, richTextRoom.SelectionFont.Size, FontStyle.Regular);
					this.richTextRoom.AppendText(this.txtSay.Text + Environment.NewLine);
					this.txtSay.Clear();
				}
			}
		}

		private void btnSayPrivate_Click(object sender, System.EventArgs e)
		{
			CheckConnection();
			if (txtSay.Text.Length > 0 && lstUsers.SelectedItems.Count > 0)
			{
				// Each selected nick gets its own message and its own echo line; the text is
				// cleared once after the loop.
				foreach (string nick in lstUsers.SelectedItems)
				{
					ChatManager.Instance.SendPrivateMessage(nick, this.txtSay.Text);
					this.richTextRoom.SelectionFont = new Font(richTextRoom.SelectionFont.FontFamily, richTextRoom.SelectionFont.Size, FontStyle.Bold | FontStyle.Italic);
					this.richTextRoom.AppendText("פרטי ל: " + nick + " -> ");
					this.richTextRoom.SelectionFont = new Font(richTextRoom.SelectionFont.FontFamily, richTextRoom.SelectionFont.Size, FontStyle.Regular);
					this.richTextRoom.AppendText(this.txtSay.Text + Environment.NewLine);
				}
				this.txtSay.Clear();
			}
			else
			{
				// Shown when either the text or the selection is missing.
				MessageBox.Show(this, "לא נבחר/ה משתמש/ת או לא הוכנס טקסט לשליחה", "שים/י לב", MessageBoxButtons.OK, MessageBoxIcon.None);
			}
		}

		private void btnWhoIs_Click(object sender, System.EventArgs e)
		{
			if (lstUsers.SelectedItems.Count > 0)
			{
				foreach (string user in lstUsers.SelectedItems)
				{
					// One WHOIS request per selected user; the answers arrive through
					// WhoisHandler.
					ChatManager.Instance.WhoIS(user);
				}
			}
		}

		private void btnChangeTopic_Click(object sender, System.EventArgs e)
		{
			if (this.txtTopic.Text.Length > 0)
			{
				ChatManager.Instance.ChangeTopic(this.txtTopic.Text, this.mCurrentRoomName);
				// After the topic change a refresh is requested from the server.
				ChatManager.Instance.RefreshAllFromServer();
				this.txtTopic.Clear();
			}
		}
		
		private void btnIsOn_Click(object sender, System.EventArgs e)
		{
			if (this.txtIsOn.Text.Length > 0)
			{
				// Example: a return of 2 means two earlier requests are still unanswered, so
				// IsOnHandler skips two replies before showing this one.
				this.mIsOnRepliesAhead = ChatManager.Instance.IsNickOn(this.txtIsOn.Text);
				this.mRequestingNick = true;
			}
		}

		private void btnChangeNick_Click(object sender, System.EventArgs e)
		{
			if (this.txtNewNick.Text.Length > 0)
			{
				// The list is cleared and names re-requested so NamesHandler refills it under the
				// new nick; the title is rebuilt now and again when the server confirms the
				// change.
				ChatManager.Instance.ChangeNick(this.txtNewNick.Text);
				ChatManager.Instance.RefreshAllFromServer();
				this.lstUsers.Items.Clear();
				ChatManager.Instance.RefreshChannelNames(this.mCurrentRoomName);
				this.txtNewNick.Clear();
				this.Text = "IRCil .Net      -      כינוי: " + ChatManager.Instance.CurrentAdaptor.DecodeNick(ChatManager.Instance.CurrentNick) + "       בשרת:   " + ChatManager.Instance.ServerType.ToString() + "       גירסה: " + Application.ProductVersion;
			}
		}
		
		/// <summary>
		/// The ignore list belongs to this window only, and holds decoded nicks as shown in
		/// lstUsers, matching the decoded lookups in the message handlers.
		/// </summary>
		private void btnIgnore_Click(object sender, System.EventArgs e)
		{
			if (this.lstUsers.SelectedItems.Count > 0)
			{
				foreach (string user in this.lstUsers.SelectedItems)
				{
					// A nick already ignored is not added twice; the user is told instead.
					if (!mNicksToIgnore.Contains(user))
					{
						this.mNicksToIgnore.Add(user);
						this.richTextRoom.AppendText(Environment.NewLine + "התעלמת מ: " + user + Environment.NewLine + Environment.NewLine);
					}
					else
					{
						this.richTextRoom.AppendText(Environment.NewLine + "כבר התעלמת מ: " + user + Environment.NewLine + Environment.NewLine);
					}
				}
			}
		}

		private void btnUnIgnore_Click(object sender, System.EventArgs e)
		{
			if (this.lstUsers.SelectedItems.Count > 0)
			{
				foreach (string user in this.lstUsers.SelectedItems)
				{
					// Removing a nick that was not ignored changes nothing, though the message is
					// still written.
					this.mNicksToIgnore.Remove(user);
					this.richTextRoom.AppendText(Environment.NewLine + "ביטלת התעלמות מ: " + user + Environment.NewLine + Environment.NewLine);
				}
			}
		}

		private void frmMain_Closed(object sender, System.EventArgs e)
		{
			// Leaves this window's room, then removes the window; when none remain the program
			// ends.
			ChatManager.Instance.PartRoom(this.mCurrentRoomName);
			sOpenForms.Remove(this);
			if (sOpenForms.Count < 1)
			{
				EndApplicationCleanUp();
			}
		}

		private void richTextRoom_TextChanged(object sender, System.EventArgs e)
		{
			int nMin,nMax;
			// Reads the vertical scroll range, then sends message 0x04DE with y = nMax minus the
			// control's height. Example: nMax 1000 and height 392 give 608, so new text scrolls
			// into view at the bottom.
			Win32Api.GetScrollRange(this.richTextRoom.Handle,(int)ScrollBarType.Vertical, out nMin, out nMax);
			Win32Api.SendMessage(this.richTextRoom.Handle,0x04DE,0,new POINT(0,nMax-this.richTextRoom.Height));
		}
		
		private void lstRooms_DoubleClick(object sender, EventArgs e)
		{
			// A double-click moves this window to the selected room, like the first context menu
			// item.
			this.EnterRoomInCurrent();
		}
		
		private void cmbIcons_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// SelectedIndexChanged fires only when the index changes, so choosing the same icon
			// twice in a row appends it once.
			this.txtSay.AppendText(this.cmbIcons.Text);
		}
		#endregion Controls Button Handlers

	}
}
