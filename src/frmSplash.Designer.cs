namespace ZaltaRio.IRCil.Gui
{
	public partial class frmSplash
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBoxThresher = new System.Windows.Forms.PictureBox();
			this.lblVer = new System.Windows.Forms.Label();
			this.lblLoading = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pictureBoxLogo (blank placeholder)
			// 
			this.pictureBoxLogo.Location = new System.Drawing.Point(16, 16);
			this.pictureBoxLogo.Name = "pictureBoxLogo";
			this.pictureBoxLogo.Size = new System.Drawing.Size(96, 96);
			this.pictureBoxLogo.TabIndex = 0;
			this.pictureBoxLogo.TabStop = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Arial", 27.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.label1.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.label1.Location = new System.Drawing.Point(128, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 48);
			this.label1.TabIndex = 1;
			this.label1.Text = "IRCil .Net";
			// 
			// pictureBoxThresher (blank placeholder)
			// 
			this.pictureBoxThresher.Location = new System.Drawing.Point(16, 128);
			this.pictureBoxThresher.Name = "pictureBoxThresher";
			this.pictureBoxThresher.Size = new System.Drawing.Size(96, 48);
			this.pictureBoxThresher.TabIndex = 2;
			this.pictureBoxThresher.TabStop = false;
			// 
			// lblVer
			// 
			this.lblVer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.lblVer.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(122)), ((System.Byte)(200)), ((System.Byte)(200)));
			this.lblVer.Location = new System.Drawing.Point(128, 88);
			this.lblVer.Name = "lblVer";
			this.lblVer.Size = new System.Drawing.Size(200, 24);
			this.lblVer.TabIndex = 3;
			this.lblVer.Text = "גירסה: ";
			// 
			// lblLoading
			// 
			this.lblLoading.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.lblLoading.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(122)), ((System.Byte)(200)), ((System.Byte)(200)));
			this.lblLoading.Location = new System.Drawing.Point(128, 144);
			this.lblLoading.Name = "lblLoading";
			this.lblLoading.Size = new System.Drawing.Size(200, 24);
			this.lblLoading.TabIndex = 4;
			this.lblLoading.Text = "טוען...";
			this.lblLoading.Visible = false;
			// 
			// frmSplash
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(9)), ((System.Byte)(74)), ((System.Byte)(92)));
			this.ClientSize = new System.Drawing.Size(344, 192);
			this.Controls.Add(this.lblLoading);
			this.Controls.Add(this.lblVer);
			this.Controls.Add(this.pictureBoxThresher);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBoxLogo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "frmSplash";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "IRCil .Net";
			this.Load += new System.EventHandler(this.frmSplash_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
