using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZaltaRio.IRCil.Gui
{
	/// <summary>
	/// Summary description for frmSplash.
	/// </summary>
	public partial class frmSplash : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBoxLogo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBoxThresher;
		private System.Windows.Forms.Label lblVer;
		private System.Windows.Forms.Label lblLoading;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmSplash()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Switches visibility of "Loading..." label
		/// </summary>
		public bool LoadingLabelEnabled
		{
			get{return lblLoading.Visible;}
			set{lblLoading.Visible = value;}
		}	

		/// <summary>
		/// Appends to the designer text, so lblVer keeps its prefix. Load runs once per instance,
		/// so the version appears once.
		/// </summary>
		private void frmSplash_Load(object sender, System.EventArgs e)
		{
			lblVer.Text+=Application.ProductVersion;
		}
	}
}
