/*
 * Shows a FileBrowser built with "FileDirectories" and a hidden ListSearcher that the global
 * SearchList command starts over the browser. Browse items that are executed or played are
 * launched through a new process when they are files. Exit keys are checked only for keys the base
 * handler leaves unhandled; they play the cancel sound and raise exit. Leaving the screen clears
 * the thumbnail and icon caches.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using RalnoVia.Menus;
using RalnoVia.Commands;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Input;

namespace RalnoVia.BeyondMedia
{
	public class FileBrowserScreen : ScreenBase, IDisposable
	{
		/// <summary>
		/// The command is registered once for the type. Each instance subscribes in its constructor
		/// and unsubscribes in DisposeCore, so every live instance responds to the command.
		/// </summary>
		public static readonly Command SearchList = SingletonCommandManager.Instance.Register("FileBrowserScreen.SearchList");
    
    FileBrowser _browser = null;
		ListSearcher _listSearcher = null;
		ArrayList _exitKeys = null;

    public FileBrowser Browser { get { return _browser; } }
		public ListSearcher ListSearcher { get { return _listSearcher; } }

		public string ExitKeys
		{
			set
			{
				_exitKeys = InputHelpers.ParseKeys(_exitKeys, value);
			}
		}

		public FileBrowserScreen()
		{
			// Starts with the global exit keys; the ExitKeys setter passes this list to ParseKeys
			// and stores the result.
			_exitKeys = new ArrayList();
			_exitKeys.AddRange(GlobalKeys.Exit);

			_browser = new FileBrowser("FileDirectories");
			Add(_browser);
			_browser.Focus();
			_browser.BrowseItemExecuted += new BrowseEventHandler(OnBrowseItemExecuted);
			_browser.BrowseItemPlayed += new BrowseEventHandler(OnBrowseItemPlayed);

      _listSearcher = new ListSearcher();
			Add(_listSearcher);
			_listSearcher.Visible = false;
			_listSearcher.ItemSelected += new EventHandler(OnSearchItemSelected);
			_listSearcher.Cancel += new EventHandler(OnSearchCanceled);

			SearchList.Execute += new CommandExecuteHandler(SearchList_Execute);
		}

    public override void Deactivate()
    {
      base.Deactivate();

      // need to clear out these memory caches manually since they are MediaUsage.Unspecified
      SingletonThumbnailCache.Instance.ClearPrecacheRequests();
      SingletonThumbnailCache.Instance.Clear();
      SingletonIconCache.Instance.Clear();
    }

    public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown (sender, e);

			// Keys already handled by base.OnKeyDown are skipped, so a consumed key does not also
			// close the screen.
			if (e.Handled)
				return;

			// KeyData includes modifier keys, so an entry matches only when the same modifiers are
			// held.
			if	(_exitKeys.Contains(e.KeyData)) 
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);
				RaiseExitEvent();
				e.Handled = true;
			}
		}

		protected override void DisposeCore()
		{
      base.DisposeCore();

      try 
			{
        SearchList.Execute -= new CommandExecuteHandler(SearchList_Execute);
      }
			catch ( Exception e ) 
			{
        Logging.WriteLog("FileBrowserScreen.Dispose failed to detach event handlers\r\n" + e);
      }
		}

		void OnBrowseItemExecuted(object sender, BrowseEventArgs bea)
		{
			ExecuteItem(bea.Item);
		}

		void OnBrowseItemPlayed(object sender, BrowseEventArgs bea)
		{
			// If we were previewing the item to see the contents in the browser then just
			// clear handled and bail without going to the player screen
			if (SingletonWMPlayer.Instance.IsSeekingAudio())
			{
				// Clearing Handled leaves the play action to other handlers instead of launching
				// the item.
				bea.Handled = false;
				return;
			}

			ExecuteItem(bea.Item);
			// Handled is set even when the launch failed, because ExecuteItem logs errors instead
			// of throwing them.
			bea.Handled = true;
		}

		void SearchList_Execute(object sender, CommandExecuteArgs args)
		{
			_listSearcher.StartSearch(_browser);
		}

		void OnSearchItemSelected(object sender, EventArgs e)
		{
			// The searcher's chosen index moves the browser selection before the searcher is
			// hidden.
			_browser.SelectedIndex = _listSearcher.SelectedItem;
			_listSearcher.Visible = false;
		}

		void OnSearchCanceled(object sender, EventArgs e)
		{
			_listSearcher.Visible = false;
		}

		// The assumption here is that the reference (non-linked) file has already been resolved.
		void ExecuteItem(FileItem item)
		{
			// Null items and items that are not files return without any feedback.
			if (item == null)
				return;

			if (!item.IsFile)
			{
        return;
			}

			// standard execution of other mediafiles:
			// let shell execute decide what to do
			try 
			{
				// Only FileName is set and the process is neither awaited nor kept. Start failures
				// are logged with the path and message and are not rethrown.
				System.Diagnostics.Process p = new System.Diagnostics.Process();
				p.StartInfo.FileName = item.FullPath;
				p.Start();
			}
			catch(Exception ex)
			{
				Logging.WriteLog("An exception occurred when trying to execute " + item.FullPath + ":\n" + ex.Message);
			}
		}		
	}
}
