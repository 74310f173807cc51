using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using RalnoVia.Apps;

using RalnoVia.Commands;
using RalnoVia.Configuration;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;



namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// Photo Screen
	/// </summary>
	public class PhotoScreen : RalnoVia.ViewScape.Widgets.ScreenBase, IDisposable
	{
		public static readonly Command SearchList = SingletonCommandManager.Instance.Register("PhotoScreen.SearchList");
		private FileBrowser _browser;
		private ListSearcher _listSearcher;
		private ArrayList  _exitKeys = new ArrayList();
		
		/// <summary>File Browser</summary>
		public FileBrowser Browser
		{
			get { return _browser; }
		}

		/// <summary>
		/// Searcher for the file browser list
		/// </summary>
		public ListSearcher ListSearcher
		{
			get { return _listSearcher; }
		}

		public string ExitKeys
		{
			set	{ _exitKeys = RalnoVia.ViewScape.Input.InputHelpers.ParseKeys(_exitKeys, value); }
		}

		public PhotoScreen()
		{
			//create our our file browser and dir browser windows
			_browser = new FileBrowser("PhotoDirectories");

			//add our file window BEFORE we focus on it
			Add(_browser);

			//focus on _fileBrowser at start of app
			_browser.Focus();

			_browser.BrowseItemExecuted += new BrowseEventHandler(OnBrowseItemExecuted);
			_browser.BrowseItemPlayed += new BrowseEventHandler(OnBrowseItemPlayed);

			_listSearcher = new ListSearcher();
			Add(_listSearcher);
			_listSearcher.Visible = false;
			_listSearcher.ItemSelected += new EventHandler(OnSearchItemSelected);
			_listSearcher.Cancel += new EventHandler(OnSearchCanceled);
			SearchList.Execute += new CommandExecuteHandler(SearchList_Execute);
			_exitKeys.AddRange(GlobalKeys.Exit);
		}

		public override void Activate()
		{
			base.Activate();

			// Restore MiniHudMode to custom since SlideShow or VideoScreen may have interfered
			SingletonMiniMusicHud.Instance.Restore();
		}

		public override void Deactivate()
		{
			base.Deactivate ();
			// make sure to clear the thumbnail cache
			SingletonThumbnailCache.Instance.ClearPrecacheRequests();
			SingletonThumbnailCache.Instance.Clear();
			SingletonIconCache.Instance.Clear();
		}

		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown (sender, e);

			// cancel out of photo screen
			if(!e.Handled && _exitKeys.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				RaiseExitEvent();
			}
		}

		protected override void DisposeCore()
		{
			base.DisposeCore ();
			try
			{
				SearchList.Execute -= new CommandExecuteHandler(SearchList_Execute);
			}
			catch (Exception e)
			{
				Logging.WriteLog("PhotoScreen.Dispose failed to detach event handlers\r\n" + "" + e);
			}
		}

		private void ShowSlideShow(bool play, string[] files, int selected)
		{
			// make sure to clear the thumbnail cache
			SingletonThumbnailCache.Instance.ClearPrecacheRequests();

			//default to ActiveOnTransition if we don't know about the slideshow preference
			MiniHudMode mode = MiniHudMode.ActiveOnTransition;

			//get MiniHudMode from app config
			string miniHudMode;
			if (SingletonConfig.Instance.GetPropertyAsString("SlideShowMiniHudMode", out miniHudMode)) 
			{
				mode = (MiniHudMode)Enum.Parse(typeof(MiniHudMode), miniHudMode);
			}
			SingletonMiniMusicHud.Instance.SetMode(mode);

			(new RalnoVia.ViewScape.Widgets.ShowScreen("PhotoSlideShow", new object[] { files, selected, play })).Execute();
		}

		/// <summary>
		/// Play or Execute all the photos in the starting from the item,
		/// including subdirectories.
		/// </summary>
		/// <param name="item">Items to play or execute</param>
		/// <param name="actuallyPlay">play (true) or execute (false)</param>
		private void PlayPhotos(FileItem item, bool actuallyPlay)
		{
			string current;
			ArrayList files = _browser.GetFilesRecursive(item, out current);

			// find the index of the current
			int selected = 0;
			for (int i = 0; i < files.Count; ++i)
			{
				string fileName = files[i] as string;
				if (fileName == current)
				{
					selected = i;
					break;
				}
			}
			ShowSlideShow(actuallyPlay, files.ToArray(typeof(string)) as string[], selected);
		}

		/// <summary>
		/// Slide show all the photos starting from the item.
		/// If the photo was selected, then start the slideshow there.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnBrowseItemExecuted(Object sender, BrowseEventArgs e)
		{
			PlayPhotos(e.Item, false);
		}

		/// <summary>
		/// Slide show unless the player is seeking audio
		/// </summary>
		private void OnBrowseItemPlayed(Object sender, BrowseEventArgs e)
		{
			if (SingletonWMPlayer.Instance.IsSeekingAudio())
			{
				e.Handled = false;
				return;
			}

			PlayPhotos(e.Item, true);
			e.Handled = true;
		}

		private void SearchList_Execute(object sender, CommandExecuteArgs args)
		{
			_listSearcher.StartSearch(_browser);
		}

		private void OnSearchItemSelected(object sender, EventArgs e)
		{
			_browser.SelectedIndex = _listSearcher.SelectedItem;
			_listSearcher.Visible = false;
		}

		private void OnSearchCanceled(object sender, EventArgs e)
		{
			_listSearcher.Visible = false;
		}
	}
}
