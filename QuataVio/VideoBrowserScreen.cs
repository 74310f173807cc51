using System;
using System.Windows.Forms;
using System.Collections;

using RalnoVia.Util.Helpers;
using RalnoVia.Commands;
using RalnoVia.BeyondMedia;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// VideoBrowserScreen is the video file browser screen. It's used to browse
	/// video files and open them in the video player.
	/// </summary>
	public class VideoBrowserScreen : ScreenBase, System.IDisposable
	{
		public static readonly Command SearchList = SingletonCommandManager.Instance.Register("VideoBrowserScreen.SearchList");

		#region Public Properties

		/// <summary>
		/// Return the browser object
		/// </summary>
		public FileBrowser Browser
		{
			get { return _browser; }
		}

		/// <summary>
		/// Return the ListSearcher object
		/// </summary>
		public ListSearcher	ListSearcher
		{
			get { return _listSearcher; }
		}

		/// <summary>
		/// Interface for the add exit key operation.
		/// Write a list of comma-seperated key descriptions to set the exit keys.
		/// </summary>
		public string ExitKeys
		{
			set { _exitKeys = InputHelpers.ParseKeys(_exitKeys, value); }
		}

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public VideoBrowserScreen()
		{
			//Create the browser
			_browser = new FileBrowser("VideoDirectories");
			Add(_browser);
			((Window)_browser).Focus();
			_browser.BrowseItemExecuted += new BrowseEventHandler(OnBrowseItemExecuted);
			_browser.BrowseItemPlayed += new BrowseEventHandler(OnBrowseItemPlayed);

			//Create the search widget
			_listSearcher = new ListSearcher();
			Add(_listSearcher);
			((Window)_listSearcher).Visible = false;
			_listSearcher.ItemSelected += new EventHandler(OnSearchItemSelected);
			_listSearcher.Cancel += new EventHandler(OnSearchCanceled);

			//Setup callbacks
			SearchList.Execute += new CommandExecuteHandler(SearchList_Execute);

			//Add the esc key to the exit keys
			_exitKeys.AddRange(GlobalKeys.Exit);
		}


		/// <summary>
		/// Deactive screen override
		/// </summary>
		public override void Deactivate ()
		{
			//Default
			base.Deactivate();

			//Clear the texture cache
			SingletonThumbnailCache.Instance.ClearPrecacheRequests();
			SingletonThumbnailCache.Instance.Clear();
			SingletonIconCache.Instance.Clear();
		}
		/// <summary>
		/// OnKeyDown event handler: Handle the exit command.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
            //Default
			base.OnKeyDown(sender, e);
            if (e.Handled)
                return;

            if (_exitKeys.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				RaiseExitEvent();
				e.Handled = true;
			}
		} // OnKeyDown override



		/// <summary>
		/// Override Dispose so we can remove event handlers
		/// </summary>
		protected override void DisposeCore()
		{
			//Default
			base.DisposeCore();

			//Remove handlers
			try
			{
				SearchList.Execute -= new CommandExecuteHandler(SearchList_Execute);
			}
			catch (Exception ex)
			{
				Logging.WriteLog("VideoBrowserScreen.Dispose failed to detach event handlers\r\n" + ex);
			}
		}


		#region Private Methods
		/// <summary>
		/// Open a video player to play the given media element.
		/// </summary>
		/// <param name="filename"></param>
		private void OpenPlayer (string filename)
		{
            ShowScreen cmd = new ShowScreen("VideoPlayerScreen", filename);
            cmd.Execute();
		}


		///<summary>
		/// If the file is media then open the appropriate player
		///</summary>
		private void OnBrowseItemExecuted (object sender, BrowseEventArgs bea)
		{
			if (bea.Item.IsFile)
				OpenPlayer(bea.Item.FullPath);
		}


		///<summary>
		/// If the file is media then open the appropriate player
		///</summary>
		private void OnBrowseItemPlayed (object sender, BrowseEventArgs bea)
		{
			if (SingletonWMPlayer.Instance.IsSeekingAudio() || SingletonWMPlayer.Instance.IsPausedAudio())
			{
				bea.Handled = false;
				return;
			}

			if (bea.Item.IsFile)
			{
				OpenPlayer(bea.Item.FullPath);
				bea.Handled = true;
			}
		}


		///<summary>
		/// Search list handler: Show the item searcher
		///</summary>
		private void SearchList_Execute (object sender, CommandExecuteArgs args)
		{
			_listSearcher.StartSearch (_browser);
		}


		///<summary>
		/// Event handler: A item was selected
		///</summary>
		private void OnSearchItemSelected (object sender, EventArgs e)
		{
			_browser.SelectedIndex = _listSearcher.SelectedItem;
			_listSearcher.Visible = false;
		}


		///<summary>
		/// Event handler: search canceled.
		///</summary>
		private void OnSearchCanceled (object sender, EventArgs e)
		{
			_listSearcher.Visible = false;
		}
		#endregion


		#region Private Fields
		private FileBrowser _browser;
		private ListSearcher _listSearcher;

		private ArrayList _exitKeys = new ArrayList();	//Other private data
		#endregion
	}

}
