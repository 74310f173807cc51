/*
 * Installs a skin from a cabinet archive through a Windows form, following the plugin installer's
 * steps but placing files differently. Extraction and registration both work from the skins
 * directory root rather than the skin's own folder, so archive entry paths and Register paths are
 * taken relative to that root. OnExtractProgress redirects the archive's manifest.xml into the
 * folder named by InstallTo. That folder is where Install later looks to detect an installed
 * version. The constructor must load the manifest before Install can run.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using RalnoVia.Apps;
using System.Globalization;

namespace RalnoVia.BeyondMedia.HelperApp
{
	using BeyondMedia = RalnoVia.Apps.BeyondMedia;

	public class SkinInstallerForm : BaseInstallerForm
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private string _pathToSkin = null;
		private CabinetFile _cabinetFile = null;
		private Manifest _manifest = null;
	
		public SkinInstallerForm(string pathToSkin)
		{
			// Each constructor failure shows a message and throws ApplicationException, so no form
			// exists without a loaded manifest.
			if (!File.Exists(pathToSkin))
			{
                MessageBox.Show("The specified file could not be found: " + pathToSkin, "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw new ApplicationException("Cannot find skin package");
			}
			InitializeComponent();
			_pathToSkin = pathToSkin;
			_cabinetFile = new CabinetFile(pathToSkin);
			// The temporary file is deleted right after loading, before the result is checked.
			string temp = Path.GetTempFileName();
			if (!_cabinetFile.ExtractFile("manifest.xml", temp))
			{
				MessageBox.Show("The skin manifest could not be found.  This file is required to install a skin.", "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw new ApplicationException("Unable to extract skin manifest");
			}
			_manifest = new Manifest(ManifestType.Skin);
			bool loaded = _manifest.Load(temp);
			File.Delete(temp);
			if (!loaded)
			{
				MessageBox.Show("The skin manifest was invalid.  This file is required to install a skin.", "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw new ApplicationException("Skin manifest was invalid");
			}
			// An empty Name or Author shows as Unknown; Version falls back to 1.0.0.0.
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
			// An empty InstallTo resolves to the skins directory itself, which passes the check,
			// while ..\x is refused.
			string installTo = Path.Combine(BeyondMedia.SkinsDirectory, _manifest.InstallTo);
			if (!IsWithinDirectory(BeyondMedia.SkinsDirectory, installTo))
			{
				MessageBox.Show("The skin manifest specifies an invalid install location: " + _manifest.InstallTo, "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			string skinManifest = Path.Combine(installTo, "manifest.xml");
			// Unlike the plugin check, any existing skin folder blocks installation while the host
			// runs, whether or not it holds a manifest.
			if (HelperApplication.IsBeyondMediaRunning() && Directory.Exists(installTo))
			{
				MessageBox.Show("The skin you are trying to install is currently being used by Beyond Media.  Please exit Beyond Media and try installing again.", "Error", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (File.Exists(skinManifest))
			{
				Manifest current = new Manifest(ManifestType.Skin);
				// The Load result is ignored, so an unreadable installed manifest reports version
				// 1.0.0.0.
				current.Load(skinManifest);
				string message = String.Format(
					"You already have a version of {0} installed on your computer.\n\nInstalled Version: {1}\nNew Version: {2}\n\nWould you like to install this new version over the old version?",
					_manifest.Name, current.Version, _manifest.Version);
				DialogResult res = MessageBox.Show(message, "This skin is already installed", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (res == DialogResult.No)
					return;
			}
			InstallButton.Enabled = false;
			CancelInstallButton.Enabled = false;
			ProgressBar.Minimum = 0;
			ProgressBar.Maximum = _cabinetFile.FileCount;
			ProgressBar.Visible = true;
			// Extraction targets the skins directory root, so entries carry their own folder
			// names. Retry repeats, Ignore continues with what was written, and Abort deletes
			// extracted files and closes.
			while (!_cabinetFile.Extract(BeyondMedia.SkinsDirectory, new ProgressEventHandler(OnExtractProgress)))
			{
				DialogResult res = MessageBox.Show("There was an error extracting the skin.  A file that the skin installer was trying to write to may have been in use.  You should close all running programs and try again.", 
					"Error Extracting Skin", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);
				if (res == DialogResult.Ignore)
					break;
				if (res == DialogResult.Abort)
				{
					_cabinetFile.DeleteExtractedFiles(BeyondMedia.SkinsDirectory, true);
					Close();
					return;
				}
			}
			// Register paths resolve against the skins directory root, matching where the files
			// were extracted. A failure deletes the extracted files and closes the form.
			try { _manifest.RegisterPackage(BeyondMedia.SkinsDirectory); }
			catch (Exception ex)
			{
				MessageBox.Show("There was an error registering the skin: " + ex.Message + "\n\nPlease contact the skin author with the above error message.", 
					"Error Registering Skin", MessageBoxButtons.OK, MessageBoxIcon.Error);
				_cabinetFile.DeleteExtractedFiles(BeyondMedia.SkinsDirectory, true);
				Close();
				return;
			}
			// The bar is forced full and Cancel becomes Done once registration has succeeded.
			ProgressBar.Value = _cabinetFile.FileCount;
			CancelInstallButton.Text = "Done";
			CancelInstallButton.Enabled = true;
			CancelInstallButton.Focus();
			if (HelperApplication.IsBeyondMediaRunning())
			{
				MessageBox.Show("The skin has been sucessfully installed.  To use the new skin you will need to restart Beyond Media.",
					"Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
		private void OnExtractProgress(object sender, ProgressEventArgs args)
		{
			// Completed must stay within 0 to FileCount. The manifest.xml entry is matched
			// case-insensitively in the invariant culture, so MANIFEST.XML also matches. Its
			// target becomes SkinsDirectory\InstallTo\manifest.xml, the exact path Install checks
			// for an existing skin.
			ProgressBar.Value = args.Completed;
			// Fix up the path to the skin manifest
			if (CultureInfo.InvariantCulture.CompareInfo.Compare(args.CompressedFileName, "manifest.xml", CompareOptions.IgnoreCase) == 0)
				args.ExtractedFileName = Path.Combine(BeyondMedia.SkinsDirectory, Path.Combine(_manifest.InstallTo, "manifest.xml"));
		}
		/// <summary>
		/// Same containment rule as the Manifest method: absolute paths, trailing separators
		/// trimmed, case ignored, and a separator after the root so C:\SkinsOld is not inside
		/// C:\Skins.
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
			this.HeaderText = "Welcome to the Beyond Media Skin Installer";
			this.Name = "SkinInstallerForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Beyond Media - Skin Installer";
		}
		#endregion
	}
}
