/*
 * Builds a screen that holds a file browser and a hidden list searcher, and turns browser events,
 * keys and globally registered commands into actions on the shared player. The constructor
 * subscribes instance handlers to static commands, so each screen stays attached until DisposeCore
 * detaches them. Single-item handlers resolve the browser's highlighted item through
 * GetFilesForCurrentItem, while the "All" handlers gather the browser's current directory through
 * GetAllFilesForCurrentDirectory. Play paths hand files to the player, and Add paths append them
 * to its current playlist. A PlayAudio command first points the browser at the file's folder and
 * then plays the file as a new playlist.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using RalnoVia.Commands;
using RalnoVia.Util.Helpers;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// A screen that encapsulates the logic of browsing music
	/// while leaving visual looking up to another class.
	/// </summary>
	public class MusicBrowserScreen : ScreenBase, IDisposable
	{
		/// <summary>
		/// Main child widget; handlers read its current item and current directory to decide which
		/// files to play or queue.
		/// </summary>
		private FileBrowser _browser;
		/// <summary>
		/// Hidden at start; SearchList shows it, and its two events write the choice back to the
		/// browser or just hide it.
		/// </summary>
		private ListSearcher _listSearcher;

		public FileBrowser Browser { get { return _browser; } }
		public ListSearcher ListSearcher { get { return _listSearcher; } }

		public string ExitKeys
		{
			// ParseKeys receives the current list together with the new text, and whatever it
			// returns replaces the list.
			set { _exitKeys = InputHelpers.ParseKeys(_exitKeys, value); }
		}

		public string QueueKeys
		{
			set { _queueKeys = InputHelpers.ParseKeys(_queueKeys, value); }
		}

		/// <summary>
		/// Entries are matched by value against KeyEventArgs.KeyData, which includes modifier
		/// flags, so a plain Z entry does not match Shift+Z.
		/// </summary>
		private ArrayList _exitKeys = new ArrayList();
		private ArrayList _queueKeys = new ArrayList();

		/// <summary>
		/// These commands are static and shared by all instances, so each constructed screen adds
		/// its own handlers. DisposeCore must remove them, or a disposed screen stays reachable and
		/// keeps reacting.
		/// </summary>
		public static readonly Command PlayItem = SingletonCommandManager.Instance.Register("MusicBrowserScreen.PlayItem");
		public static readonly Command AddItem = SingletonCommandManager.Instance.Register("MusicBrowserScreen.AddItem");
		public static readonly Command AddAndPlayItem = SingletonCommandManager.Instance.Register("MusicBrowserScreen.AddAndPlayItem");
		public static readonly Command PlayAllItems = SingletonCommandManager.Instance.Register("MusicBrowserScreen.PlayAllItems");
		public static readonly Command AddAllItems = SingletonCommandManager.Instance.Register("MusicBrowserScreen.AddAllItems");
		public static readonly Command AddAndPlayAllItems = SingletonCommandManager.Instance.Register("MusicBrowserScreen.AddAndPlayAllItems");
		public static readonly Command SearchList = SingletonCommandManager.Instance.Register("MusicBrowserScreen.SearchList");

		public MusicBrowserScreen()
			: base()
		{
			// browser
			_browser = new FileBrowser("MusicDirectories");
			Add(_browser);
			_browser.Focus();

			// list searcher
			_listSearcher = new ListSearcher();
			Add(_listSearcher);
			_listSearcher.Visible = false;
			_listSearcher.ItemSelected += OnSearchItemSelected;
			_listSearcher.Cancel += OnSearchCanceled;

			// keys
			_exitKeys.AddRange(GlobalKeys.Exit);
			// Z is the default queue key until QueueKeys is set.
			_queueKeys.Add(Keys.Z);

			// commands
			_browser.BrowseItemExecuted += new BrowseEventHandler(Browser_ItemExecuted);
			_browser.BrowseItemPlayed += new BrowseEventHandler(Browser_ItemPlayed);

			PlayItem.Execute += new CommandExecuteHandler(PlayItem_Execute);
			AddItem.Execute += new CommandExecuteHandler(AddItem_Execute);
			AddAndPlayItem.Execute += new CommandExecuteHandler(AddAndPlayItem_Execute);
			PlayAllItems.Execute += new CommandExecuteHandler(PlayAllItems_Execute);
			AddAllItems.Execute += new CommandExecuteHandler(AddAllItems_Execute);
			AddAndPlayAllItems.Execute += new CommandExecuteHandler(AddAndPlayAllItems_Execute);
			// PlayAudio is a player-wide command rather than one of this screen's own, so this
			// screen reacts to it wherever it is raised.
			StandardCommands.Player.PlayAudio.Execute += new CommandExecuteHandler(PlayAudio_Execute);
			SearchList.Execute += new CommandExecuteHandler(SearchList_Execute);
		}

		public override void Deactivate()
		{
			base.Deactivate();
			// Leaving the screen drops pending thumbnail precache requests before the thumbnail
			// and icon caches are emptied.
			SingletonThumbnailCache.Instance.ClearPrecacheRequests();
			SingletonThumbnailCache.Instance.Clear();
			SingletonIconCache.Instance.Clear();
		}

		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown (sender, e);
			// The base class sees the key first; if it marks it handled, exit and queue keys are
			// not checked.
			if (e.Handled)
			{
				return;
			}

			// Exit is tested before queue, so a key present in both lists only raises the exit
			// event.
			if (_exitKeys.Contains(e.KeyData))
			{
				SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Cancel);

				RaiseExitEvent();
				e.Handled = true;
				return;
			}

			if (_queueKeys.Contains(e.KeyData))
			{
				// The sound tells the user whether anything was appended; the key counts as
				// handled either way.
				if (TryToAddCurrentFileItem())
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.Move);
				}
				else
				{
					SingletonSoundCache.Instance.PlaySound(DefaultSoundList.NoMove);
				}
				e.Handled = true;
				return;
			}
		}

		#region Dispose

		protected override void DisposeCore()
		{
			base.DisposeCore();

			try
			{
				// A new delegate with the same target and method compares equal, so this removes
				// the handler added in the constructor.
				PlayItem.Execute -= new CommandExecuteHandler(PlayItem_Execute);
				AddItem.Execute -= new CommandExecuteHandler(AddItem_Execute);
				AddAndPlayItem.Execute -= new CommandExecuteHandler(AddAndPlayItem_Execute);
				PlayAllItems.Execute -= new CommandExecuteHandler(PlayAllItems_Execute);
				AddAllItems.Execute -= new CommandExecuteHandler(AddAllItems_Execute);
				AddAndPlayAllItems.Execute -= new CommandExecuteHandler(AddAndPlayAllItems_Execute);
				StandardCommands.Player.PlayAudio.Execute -= new CommandExecuteHandler(PlayAudio_Execute);
				SearchList.Execute -= new CommandExecuteHandler(SearchList_Execute);
			}
			catch (Exception e)
			{
				// A failure while detaching is logged instead of propagating out of disposal.
				Logging.WriteLog("MusicBrowserScreen.Dispose failed to detach event handlers " + e);
			}
		}

		#endregion Dispose

		#region Events

		// Start playing (clear play queue) and play this item.
		// For directories, play recursive files as folder.
		private void PlayPlaylistFromItem(FileItem item)
		{
			// start a new list
			SingletonWMPlayer.Instance.ClearCurrentPlaylist();

			ArrayList files;
			// if the item is a saved playlist then play it directly
			if (SingletonWMPlayer.Instance.IsPlaylist(item.FullPath))
			{
				files = new ArrayList();
				files.Add(item.FullPath);
				SingletonWMPlayer.Instance.PlayFiles(files);
				return;
			}

			string playlistName;
			// otherwise be smart and add all the children
			if (item.IsFile)
			{
				// A file goes through GetFiles and a folder through GetFilesRecursive; both also
				// supply the playlist name passed to PlayFiles.
				files = _browser.GetFiles(item, out playlistName);
			}
			else
			{
				files = _browser.GetFilesRecursive(item, out playlistName);
			}
			
			SingletonWMPlayer.Instance.PlayFiles(files, playlistName);
		}

		/// <summary>
		/// Returns false when there is no current browser, no FileItem is highlighted, a back link
		/// is highlighted, or a folder yields no files. Otherwise it returns the player's own
		/// result from appending.
		/// </summary>
		private bool TryToAddCurrentFileItem()
		{
			if (_browser == null
				|| _browser.CurrentBrowser == null)
			{
				return false;
			}

			FileItem item = _browser.CurrentBrowser.CurrentItem as FileItem;
			if (item == null
				|| item.IsBackLink)
			{
				return false;
			}
			
			// If this is a folder, get the whole thing.
			if (!item.IsFile)
			{
				// Folders are expanded here with GetFiles on the DirectoryInfo, not with
				// GetFilesRecursive as in GetFilesForCurrentItem.
				ArrayList children = _browser.GetFiles(item.DirectoryInfo);
				// Don't modify current playlist if this folder had no files.
				if (children.Count == 0)
				{
					return false;
				}
				return (SingletonWMPlayer.Instance.AddFilesToCurrentPlaylist(children));
			}

			// Not a folder, just add the single file.
			ArrayList selection = new ArrayList();
			selection.Add(item.FullPath);
			return (SingletonWMPlayer.Instance.AddFilesToCurrentPlaylist(selection));
		}

		/// <summary>
		/// Returns null when nothing usable is highlighted, and every caller tests for null before
		/// using the list.
		/// </summary>
		private ArrayList GetFilesForCurrentItem()
		{
			if (_browser == null
				|| _browser.CurrentBrowser == null)
			{
				return null;
			}

			FileItem item = _browser.CurrentBrowser.CurrentItem as FileItem;
			if (item == null
				|| item.IsBackLink)
			{
				return null;
			}

			ArrayList files = new ArrayList();

			// if it's a playlist then add it directly
			if (SingletonWMPlayer.Instance.IsPlaylist(item.FullPath))
			{
				files.Add(item.FullPath);
				return files;
			}

			// single file
			if (item.IsFile)
			{
				files.Add(item.FullPath);
				return files;
			}

			// if it's a directory then add all it's children recursively
			string name;
			// The playlist name is discarded, because callers only need the paths.
			files = _browser.GetFilesRecursive(item, out name);
			return files;
		}

		/// <summary>
		/// Works on the browser's current directory whatever item is highlighted; a null or
		/// nonexistent directory gives null.
		/// </summary>
		private ArrayList GetAllFilesForCurrentDirectory()
		{
			DirectoryInfo directory = _browser.CurrentDirectory;
			if ((directory == null) || !directory.Exists)
			{
				return null;
			}

			ArrayList files = _browser.GetFilesRecursive(directory);
			return files;
		}

		/// <summary>
		/// Play the currently selected song if it's in the current playlist
		/// </summary>
		/// <returns>true if success</returns>
		private bool TryToPlayCurrentItemInPlaylist()
		{
			ArrayList selection = GetFilesForCurrentItem();
			if (selection == null || selection.Count == 0)
			{
				return false;
			}

			// Only the first path is tried: the highlighted file or playlist itself, or the first
			// entry returned for a folder. The player's PlayCurrentURL result is the success
			// value.
			string item = selection[0] as string;
			if (item == null)
			{
				return false;
			}

			return SingletonWMPlayer.Instance.PlayCurrentURL(item);
		}

		/// <summary>
		/// Play from whatever item was just selected
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="bea"></param>
		private void Browser_ItemPlayed(object sender, BrowseEventArgs bea)
		{
			if (SingletonWMPlayer.Instance.IsSeekingAudio())
			{
				// While the player is seeking, nothing is played and the event is left unhandled.
				bea.Handled = false;
				return;
			}
			PlayPlaylistFromItem(bea.Item);
			bea.Handled = true;
		}

		private void Browser_ItemExecuted(object sender, BrowseEventArgs bea)
		{
			// Executing an item always starts a cleared playlist from it, with no seeking check.
			PlayPlaylistFromItem(bea.Item);
		}	

		private void PlayItem_Execute(object sender, CommandExecuteArgs args)
		{
			ArrayList files = GetFilesForCurrentItem();
			if (files == null)
			{
				return;
			}
			// Unlike Browser_ItemExecuted, this passes the files to PlayFiles directly, without
			// clearing the playlist first and without a name.
			SingletonWMPlayer.Instance.PlayFiles(files);
		}

		private void AddItem_Execute(object sender, CommandExecuteArgs args)
		{
			ArrayList files = GetFilesForCurrentItem();
			if (files == null)
			{
				return;
			}
			SingletonWMPlayer.Instance.AddFilesToCurrentPlaylist(files);
		}
		
		private void AddAndPlayItem_Execute(object sender, CommandExecuteArgs args)
		{
			ArrayList files = GetFilesForCurrentItem();
			if (files == null)
			{
				return;
			}
			SingletonWMPlayer.Instance.AddFilesToCurrentPlaylist(files);

			// don't play the playlist we just added; need to play the child
			if (files.Count > 0)
			{
				// For a highlighted file, files[0] is that file; for a folder, it is the first
				// path GetFilesRecursive returned.
				SingletonWMPlayer.Instance.PlayCurrentURL(files[0] as string);
			}
		}
		
		private void PlayAllItems_Execute(object sender, CommandExecuteArgs args)
		{
			ArrayList files = GetAllFilesForCurrentDirectory();
			if (files == null)
			{
				return;
			}
			SingletonWMPlayer.Instance.PlayFiles(files);

			// If this doesn't find anything, just play
			// whatever was in the current playlist - we've cleared it out already.
			TryToPlayCurrentItemInPlaylist();
		}

		private void AddAllItems_Execute(object sender, CommandExecuteArgs args)
		{
			ArrayList files = GetAllFilesForCurrentDirectory();
			if (files == null)
			{
				return;
			}
			SingletonWMPlayer.Instance.AddFilesToCurrentPlaylist(files);
		}
		
		private void AddAndPlayAllItems_Execute(object sender, CommandExecuteArgs args)
		{
			ArrayList files = GetAllFilesForCurrentDirectory();
			if (files == null)
			{
				return;
			}
			SingletonWMPlayer.Instance.AddFilesToCurrentPlaylist(files);

			// If we don't find the items specified by the item selector in the playlist, just play from whatever they selected.
			if (!TryToPlayCurrentItemInPlaylist())
			{
				SingletonWMPlayer.Instance.Play();
			}
		}

		private void PlayAudio_Execute(object sender, CommandExecuteArgs e)
		{
			Load();

			string filename = e.Data as string;
			if (filename == null)
			{
				// Data must be an existing file path; a null or missing path throws instead of
				// being ignored.
				throw new NullReferenceException("Cannot play null audio file");
			}
			if (!System.IO.File.Exists(filename))
			{
				throw new System.IO.FileNotFoundException("Cannot play a non-existant file: " + filename);
			}
			
			// it's in 8.3 format
			System.Text.StringBuilder longname = new System.Text.StringBuilder(260);
			// A 260-character buffer matches the Win32 MAX_PATH limit. Success is judged only by
			// whether the returned text names an existing file.
			Win32.GetLongPathName(filename, longname, 260u);
			if (!System.IO.File.Exists(longname.ToString()))
			{
				throw new System.IO.FileNotFoundException("Cannot convert the filename from 8.3 to long: " + filename);
			}
			
			System.IO.FileInfo file = new System.IO.FileInfo(longname.ToString());
			// The browser is moved to the file's folder before the file is wrapped in a FileItem
			// and played as a new playlist.
			_browser.CurrentDirectory = file.Directory;
			PlayPlaylistFromItem(new FileItem(file));
		}

		private void SearchList_Execute(object sender, CommandExecuteArgs args)
		{
			// The searcher is given the browser itself to search; its result returns through
			// OnSearchItemSelected.
			_listSearcher.StartSearch(_browser);
		}

		void OnSearchItemSelected(object sender, EventArgs e)
		{
			// The searcher's SelectedItem is assigned straight to the browser's SelectedIndex,
			// then the searcher hides. Cancelling only hides it and leaves the selection as it
			// was.
			_browser.SelectedIndex = _listSearcher.SelectedItem;
			_listSearcher.Visible = false;
		}

		void OnSearchCanceled(object sender, EventArgs e)
		{
			_listSearcher.Visible = false;
		}

		#endregion Events
	}
}
