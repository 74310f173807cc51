using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Dbg = System.Diagnostics;


using RalnoVia.Commands;
using RalnoVia.Util.Helpers;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

using RalnoVia.BeyondMedia;


namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// Screen that hosts the video player.
	/// </summary>

	public class VideoPlayerScreen : ScreenBase, System.IDisposable
	{
		#region Public Properties

		/// <summary>
		/// Return the player object
		/// </summary>
		public VideoPlayer VideoPlayer
		{
			get { return this._player; }
		}


		/// <summary>
		/// Interface for the add exit key operation.
		/// Write a list of comma-seperated key descriptions to set the exit keys.
		/// </summary>
		public string ExitKeys
		{
			set	{ _exitKeys = InputHelpers.ParseKeys(_exitKeys, value); }
		}
		

		#endregion
		/// <summary>
		/// Constructor
		/// </summary>
		public VideoPlayerScreen()
		{
			// Create the player
			_player = new VideoPlayer();
			Add(_player);
			_player.Focus();
			_player.BringToFront();
			_player.Exit += new EventHandler(OnPlayerExit);

			//Add the exit keys
			_exitKeys.AddRange(GlobalKeys.Exit);
			PaintChildrenOverOverlay = true;

			//Setup the media commands
			StandardCommands.Player.PlayVideo.Execute += new CommandExecuteHandler (OnPlayVideoCommand);
			StandardCommands.Player.StopVideo.Execute += new CommandExecuteHandler (OnStopVideoCommand);
		}


		#region Overrides
		/// <summary>
		///  Activate the screen
		/// </summary>
		public override void Activate ()
		{
			//Perform default
			base.Activate ();

			//Open the new player.
			OpenPlayer(ScreenArgs as string);
		}

		/// <summary>
		///  Deactivate the screen
		/// </summary>
		public override void Deactivate ()
		{
			//Perform default
			base.Deactivate ();

			ClosePlayer();
		}

		/// <summary>
		/// OnKeyDown event handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
            base.OnKeyDown(sender, e);
            if (e.Handled)
                return;

            if (_exitKeys.Contains(e.KeyData))
			{
				//Play a sound and close down the player
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				RaiseExitEvent();
				e.Handled = true;
			}
		}

		/// <summary>
		/// SetBoundsCore override
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			_player.Bounds = new Rectangle(x, y, width, height);
			base.SetBoundsCore (x, y, width, height);
		}


		/// <summary>
		/// Override DisposeCore so we can remove event handlers
		/// </summary>
		protected override void DisposeCore ()
		{
			//Perform default
			base.DisposeCore ();

			//Remove handlers
			try
			{
				StandardCommands.Player.PlayVideo.Execute -= new CommandExecuteHandler (OnPlayVideoCommand);
				StandardCommands.Player.StopVideo.Execute -= new CommandExecuteHandler (OnStopVideoCommand);
			}
			catch (Exception ex)
			{
				Logging.WriteLog("VideoPlayerScreen.Dispose failed to detach event handlers\r\n" + ex);
			}
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Open a Media player to play the given media element.
		/// </summary>
		/// <param name="file"></param>
		private void OpenPlayer(string file)
		{
			// make sure our argument is sane
			if (file == null)
			{
				Logging.WriteLog("VideoPlayerScreen: Null file name set to open the player");
				return;
			}

			//Open the file and show ourselves
			try
			{
				_player.OpenFile(file);
				this._player.Visible = true;
			}
			catch (Exception e)
			{
				Logging.WriteLog("VideoPlayerScreen: Unable to open the player with file " + file + " (" + e.Message + ")");
				return;
			}

			//Turn off the mini audio.
			SingletonMiniMusicHud.Instance.SetMode (MiniHudMode.Inactive);
		}


		/// <summary>
		/// Perform the lower level work to stop a media file
		/// </summary>
		private void ClosePlayer()
		{
			_player.CloseFile();
			this._player.Visible = false;
			SingletonMiniMusicHud.Instance.SetMode (MiniHudMode.Active);
		}

		#endregion


		#region Event Handlers

		/// <summary>
		/// Handle player exit by closing the player and leaving the screen.
		/// </summary>
		private void OnPlayerExit(Object sender, EventArgs e)
		{
			ClosePlayer();
			RaiseExitEvent();
		}


		/// <summary>
		/// play video
		/// </summary>
		private void OnPlayVideoCommand (object sender, CommandExecuteArgs e)
		{
			string file = e.Data as string;
			if (file == null)
				throw new NullReferenceException("Cannot play null video file");

			if (!System.IO.File.Exists(file))
				throw new FileNotFoundException("Cannot play a non-existant file: " + file);
		
			// In case the filename is in 8.3 form then convert it to long form since the player doesn't like 8.3 form.
			StringBuilder longPath = new StringBuilder(260);
			RalnoVia.Util.Helpers.Win32.GetLongPathName (file, longPath, 260);
			if (!System.IO.File.Exists(longPath.ToString()))
				throw new FileNotFoundException("Cannot convert the filename from 8.3 to long: " + file);

			this.ClosePlayer();
			this.OpenPlayer(longPath.ToString());
		}


		/// <summary>
		/// stop playback
		/// </summary>
		private void OnStopVideoCommand (object sender, CommandExecuteArgs e)
		{
			this.ClosePlayer();
		}

		#endregion

		#region Private Fields
		private VideoPlayer _player;
		private ArrayList _exitKeys = new ArrayList();	//Other private data
		#endregion
	}
}
