/*
 * Collects the server, port and nick, checks them, and passes them to ChatManager to connect
 * before closing with DialogResult.OK; Cancel and Escape close it with DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;
using ZaltaRio.IRCil.Engine;

namespace ZaltaRio.IRCil.Gui
{
	/// <summary>
	/// Asks for the server, port and nick, and connects.
	/// </summary>
	public class frmLogin : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.Label lblNick;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.TextBox txtNick;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public frmLogin()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblServer = new System.Windows.Forms.Label();
			this.lblPort = new System.Windows.Forms.Label();
			this.lblNick = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.txtNick = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labels
			// 
			this.lblServer.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(122)), ((System.Byte)(200)), ((System.Byte)(200)));
			this.lblServer.Location = new System.Drawing.Point(208, 16);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(56, 24);
			this.lblServer.Text = "שרת:";
			this.lblPort.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(122)), ((System.Byte)(200)), ((System.Byte)(200)));
			this.lblPort.Location = new System.Drawing.Point(208, 48);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(56, 24);
			this.lblPort.Text = "פורט:";
			this.lblNick.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(122)), ((System.Byte)(200)), ((System.Byte)(200)));
			this.lblNick.Location = new System.Drawing.Point(208, 80);
			this.lblNick.Name = "lblNick";
			this.lblNick.Size = new System.Drawing.Size(56, 24);
			this.lblNick.Text = "כינוי:";
			// 
			// txtServer
			// 
			this.txtServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.txtServer.Location = new System.Drawing.Point(16, 16);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(184, 26);
			this.txtServer.TabIndex = 0;
			this.txtServer.Text = "localhost";
			// 
			// txtPort
			// 
			this.txtPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.txtPort.Location = new System.Drawing.Point(16, 48);
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(184, 26);
			this.txtPort.TabIndex = 1;
			this.txtPort.Text = "6667";
			// 
			// txtNick
			// 
			this.txtNick.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.txtNick.Location = new System.Drawing.Point(16, 80);
			this.txtNick.Name = "txtNick";
			this.txtNick.Size = new System.Drawing.Size(184, 26);
			this.txtNick.TabIndex = 2;
			this.txtNick.Text = "";
			// 
			// btnOk
			// 
			this.btnOk.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(69)), ((System.Byte)(179)), ((System.Byte)(178)));
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.btnOk.Location = new System.Drawing.Point(136, 120);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(80, 32);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "&כניסה";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(122)), ((System.Byte)(200)), ((System.Byte)(200)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.btnCancel.Location = new System.Drawing.Point(40, 120);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 32);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "&ביטול";
			// 
			// frmLogin
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(9)), ((System.Byte)(74)), ((System.Byte)(92)));
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(280, 168);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOk,
																		  this.txtNick,
																		  this.txtPort,
																		  this.txtServer,
																		  this.lblNick,
																		  this.lblPort,
																		  this.lblServer});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmLogin";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "IRCil .Net - כניסה לצ'ט";
			this.ResumeLayout(false);
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			int port;
			// A blank server or nick (after Trim), or a port that isn't a whole number from 1 to
			// 65535, such as 70000, shows the warning and keeps the dialog open.
			if (this.txtServer.Text.Trim().Length < 1 || this.txtNick.Text.Trim().Length < 1 || !int.TryParse(this.txtPort.Text, out port) || port < 1 || port > 65535)
			{
				MessageBox.Show(this, "יש להזין שרת, פורט (מספר) וכינוי", "שים/י לב", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			ChatManager.Instance.ConnectToIrc(this.txtServer.Text.Trim(), port, this.txtNick.Text.Trim());
			// OK is set even when the server can't be reached, because ConnectToIrc swallows that
			// SocketException.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
