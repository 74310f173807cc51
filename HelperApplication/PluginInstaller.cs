/*
 * Installs a plugin from a cabinet archive through a Windows form. The constructor extracts
 * manifest.xml into a temporary file, loads it into a Manifest and fills the base form's package
 * labels. The Install override checks the target folder and asks before overwriting. It then
 * extracts every archive entry into that folder, with progress reported through OnExtractProgress,
 * and runs the manifest's registration steps. The cabinet and manifest fields are set once in the
 * constructor and read by Install.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using RalnoVia.Apps;

namespace RalnoVia.BeyondMedia.HelperApp
{
	using BeyondMedia = RalnoVia.Apps.BeyondMedia;

	public class PluginInstallerForm : BaseInstallerForm
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private string _pathToPlugin = null;
		private CabinetFile _cabinetFile = null;
		private Manifest _manifest = null;
	
		public PluginInstallerForm(string pathToPlugin)
		{
			// Each constructor failure shows a message box and then throws ApplicationException,
			// so no form is built without a loaded manifest.
			if (!File.Exists(pathToPlugin))
			{
				MessageBox.Show("The specified file could not be found: " + pathToPlugin, "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw new ApplicationException("Cannot find plugin package");
			}
			InitializeComponent();
			_pathToPlugin = pathToPlugin;
			_cabinetFile = new CabinetFile(pathToPlugin);
			// GetTempFileName creates an empty file, which is deleted right after loading and
			// before the result is checked.
			string temp = Path.GetTempFileName();
			if (!_cabinetFile.ExtractFile("manifest.xml", temp))
			{
				MessageBox.Show("The plugin manifest could not be found.  This file is required to install a plugin.", "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw new ApplicationException("Unable to extract plugin manifest");
			}
			_manifest = new Manifest(ManifestType.Plugin);
			bool loaded = _manifest.Load(temp);
			File.Delete(temp);
			if (!loaded)
			{
				MessageBox.Show("The plugin manifest was invalid.  This file is required to install a plugin.", "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw new ApplicationException("Plugin manifest was invalid");
			}
			// An empty Name or Author shows as Unknown; the other labels take the manifest text as
			// is.
			PackageNameText = _manifest.Name != String.Empty ? _manifest.Name : "Unknown";
			AuthorText = _manifest.Author != String.Empty ? _manifest.Author : "Unknown";
			DescriptionText = _manifest.Description;
			WebsiteUrl = _manifest.Website;
			VersionText = _manifest.Version;
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		protected override void Install()
		{
			// An empty InstallTo resolves to the plugins directory itself, which still passes the
			// containment check, while a value such as ..\x is refused.
			string installTo = Path.Combine(BeyondMedia.PluginsDirectory, _manifest.InstallTo);
			if (!IsWithinDirectory(BeyondMedia.PluginsDirectory, installTo))
			{
				MessageBox.Show("The plugin manifest specifies an invalid install location: " + _manifest.InstallTo, "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			string pluginsXml = Path.Combine(installTo, "Plugins.xml");
			string pluginManifest = Path.Combine(installTo, "manifest.xml");
			// Installation is blocked only when the host is running and the target already holds
			// Plugins.xml.
			if (HelperApplication.IsBeyondMediaRunning() && File.Exists(pluginsXml))
			{
				MessageBox.Show("The plugin you are trying to install is currently being used by Beyond Media.  Please exit Beyond Media and try installing again.", "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (File.Exists(pluginManifest))
			{
				Manifest current = new Manifest(ManifestType.Plugin);
				// The Load result is ignored, so an unreadable installed manifest shows its
				// version as 1.0.0.0.
				current.Load(pluginManifest);
				string message = String.Format(
					"You already have a version of {0} installed on your computer.\n\nInstalled Version: {1}\nNew Version: {2}\n\nWould you like to install this new version over the old version?",
					_manifest.Name, current.Version, _manifest.Version);
				DialogResult res = MessageBox.Show(message, "This plugin is already installed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (res == DialogResult.No)
					return;
			}
			InstallButton.Enabled = false;
			CancelInstallButton.Enabled = false;
			ProgressBar.Minimum = 0;
			// Maximum matches the archive's entry count so each completed-file count maps straight
			// onto the bar.
			ProgressBar.Maximum = _cabinetFile.FileCount;
			ProgressBar.Visible = true;
			// Retry repeats the whole extraction. Ignore goes on to registration with whatever was
			// written. Abort deletes the extracted files and closes the form.
			while (!_cabinetFile.Extract(installTo, new ProgressEventHandler(OnExtractProgress)))
			{
				DialogResult res = MessageBox.Show("There was an error extracting the plugin.  A file that the plugin installer was trying to write to may have been in use.  You should close all running programs and try again.", 
					"Error Extracting Plugin", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);
				if (res == DialogResult.Ignore)
					break;
				if (res == DialogResult.Abort)
				{
					_cabinetFile.DeleteExtractedFiles(installTo, true);
					Close();
					return;
				}
			}
			// Register paths resolve against installTo. Any exception deletes the extracted files
			// and closes the form, but tool actions already run are not reversed.
			try { _manifest.RegisterPackage(installTo); }
			catch (Exception ex)
			{
				MessageBox.Show("There was an error registering the plugin: " + ex.Message + "\n\nPlease contact the plugin author with the above error message.", 
					"Error Registering Plugin", MessageBoxButtons.OK, MessageBoxIcon.Error);
				_cabinetFile.DeleteExtractedFiles(installTo, true);
				Close();
				return;
			}
			// Both buttons stay disabled from the start of extraction until here, so the user
			// cannot cancel mid-install.
			ProgressBar.Value = _cabinetFile.FileCount;
			CancelInstallButton.Text = "Done";
			CancelInstallButton.Enabled = true;
			CancelInstallButton.Focus();
			if (HelperApplication.IsBeyondMediaRunning())
			{
				MessageBox.Show("The plugin has been sucessfully installed.  To use the new plugin you will need to restart Beyond Media.",
					"Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		private void OnExtractProgress(object sender, ProgressEventArgs args)
		{
			// Completed must stay within 0 to FileCount, or the progress bar throws
			// ArgumentOutOfRangeException.
			ProgressBar.Value = args.Completed;
		}
		/// <summary>
		/// Same containment rule as the Manifest method: C:\PluginsOld does not count as inside
		/// C:\Plugins.
		/// </summary>
		private static bool IsWithinDirectory(string baseDir, string path)
		{
			char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
			string root = Path.GetFullPath(String.IsNullOrEmpty(baseDir) ? "." : baseDir).TrimEnd(separators);
			string full = Path.GetFullPath(String.IsNullOrEmpty(path) ? "." : path).TrimEnd(separators);
			return full.Equals(root, StringComparison.OrdinalIgnoreCase) ||
				full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(586, 384);
			this.HeaderText = "Welcome to the Beyond Media Plugin Installer";
			this.Name = "PluginInstallerForm";
			this.Text = "Beyond Media - Plugin Installer";
		}
		#endregion
	}
}
