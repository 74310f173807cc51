// BaseInstallerForm.cs: RalnoVia.BeyondMedia.HelperApp.BaseInstallerForm, the package installer dialog that the plug-in
// and skin installers derive from: a header, the package's name, author, version, website and description, a progress
// bar shown while installing, an Install button that calls Install() and a Cancel button (Done once installed) that closes it.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace RalnoVia.BeyondMedia.HelperApp
{
	public class BaseInstallerForm : Form
	{
		private Label _header = new Label();
		private Label _packageName = new Label();
		private Label _author = new Label();
		private Label _version = new Label();
		private LinkLabel _website = new LinkLabel();
		private TextBox _description = new TextBox();
		private Button _installButton = new Button();
		private Button _cancelButton = new Button();
		private System.Windows.Forms.ProgressBar _progressBar = new System.Windows.Forms.ProgressBar();

		public BaseInstallerForm()
		{
			SuspendLayout();
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			_header.Font = new Font(Font.FontFamily, 12, FontStyle.Bold);
			_header.SetBounds(12, 12, 560, 28);
			Controls.Add(_header);
			string[] captions = { "Name:", "Author:", "Version:", "Website:", "Description:" };
			Control[] values = { _packageName, _author, _version, _website, _description };
			for (int i = 0; i < captions.Length; i++)
			{
				Label caption = new Label();
				caption.Text = captions[i];
				caption.SetBounds(12, 56 + i * 28, 90, 20);
				Controls.Add(caption);
				values[i].SetBounds(108, 56 + i * 28, 464, 20);
				Controls.Add(values[i]);
			}
			_website.LinkClicked += new LinkLabelLinkClickedEventHandler(OnWebsiteClicked);
			_description.Multiline = true;
			_description.ReadOnly = true;
			_description.ScrollBars = ScrollBars.Vertical;
			_description.Height = 128;
			_progressBar.SetBounds(12, 306, 560, 20);
			_progressBar.Visible = false;
			Controls.Add(_progressBar);
			_installButton.Text = "Install";
			_installButton.SetBounds(396, 344, 84, 28);
			_installButton.Click += new EventHandler(OnInstallClicked);
			Controls.Add(_installButton);
			_cancelButton.Text = "Cancel";
			_cancelButton.SetBounds(488, 344, 84, 28);
			_cancelButton.Click += new EventHandler(OnCancelClicked);
			Controls.Add(_cancelButton);
			AcceptButton = _installButton;
			ResumeLayout(false);
		}

		public string HeaderText
		{
			get { return _header.Text; }
			set { _header.Text = value; }
		}

		public string PackageNameText
		{
			get { return _packageName.Text; }
			set { _packageName.Text = value; }
		}

		public string AuthorText
		{
			get { return _author.Text; }
			set { _author.Text = value; }
		}

		public string VersionText
		{
			get { return _version.Text; }
			set { _version.Text = value; }
		}

		public string DescriptionText
		{
			get { return _description.Text; }
			set { _description.Text = value; }
		}

		public string WebsiteUrl
		{
			get { return _website.Text; }
			set { _website.Text = value; }
		}

		public Button InstallButton
		{
			get { return _installButton; }
		}

		public Button CancelInstallButton
		{
			get { return _cancelButton; }
		}

		public System.Windows.Forms.ProgressBar ProgressBar
		{
			get { return _progressBar; }
		}

		/// <summary>Installs the package (the Install button)</summary>
		protected virtual void Install()
		{
		}

		private void OnInstallClicked(object sender, EventArgs e)
		{
			Install();
		}

		private void OnCancelClicked(object sender, EventArgs e)
		{
			Close();
		}

		private void OnWebsiteClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Process.Start(_website.Text);
			}
			catch (Exception) {}
		}
	}
}
