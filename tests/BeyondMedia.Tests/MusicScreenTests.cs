using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using RalnoVia.BeyondMedia;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Xunit;
using Step = BeyondMedia.Tests.BeyondMediaTests.Step;

namespace BeyondMedia.Tests
{
	/// <summary>The music screens of the running program, behind the licence gate, on a library of tagged MP3 files made here.</summary>
	public class MusicScreenTests
	{
		static object Field(object target, string name) { return BeyondMediaTests.Field(target, name); }
		static void Key(Form form, params Keys[] keys) { foreach (Keys key in keys) BeyondMediaTests.Key(form, key); }
		static string Current(BMMainFrame frame) { return (string)Field(frame, "_currentScreenID"); }
		static T Screen<T>(BMMainFrame frame) { return (T)Field(frame, "_currentScreen"); }

		static string[] Texts(BaseList list)
		{
			string[] texts = new string[list.Items.Count];
			for (int i = 0; i < texts.Length; i++) texts[i] = ((TextListItem)list.Items[i]).Text;
			return texts;
		}

		static string[] Titles(Microsoft.MediaPlayer.Interop.IWMPPlaylist playlist)
		{
			string[] names = new string[playlist.count];
			for (int i = 0; i < names.Length; i++) names[i] = playlist.get_Item(i).name;
			return names;
		}

		/// <summary>Music directories (watched or not) set while the program runs, as its settings screen sets them; taken away before the
		/// next start reads the saved settings.</summary>
		static void RunWithMusicDirectory(string dir, bool monitor, params Step[] steps)
		{
			Step[] all = new Step[steps.Length + 1];
			all[0] = delegate
			{
				SingletonConfig.Instance.SetPropertyArray("MusicDirectories", new ArrayList(new string[] { dir }));
				SingletonConfig.Instance.SetProperty("MonitorMusicDirectories", monitor);
			};
			steps.CopyTo(all, 1);
			try { Run(all); }
			finally { SingletonConfig.Instance.Remove("MusicDirectories"); SingletonConfig.Instance.Remove("MonitorMusicDirectories"); SingletonConfig.Instance.Save(); }
		}

		/// <summary>Four tagged 20-second tracks (two albums of Ann, one of Bob) in a folder of their own, added to the library or not.</summary>
		sealed class Library : IDisposable
		{
			public readonly TestFiles Files = new TestFiles();
			public readonly ArrayList Tracks = new ArrayList();
			public Library(bool add)
			{
				Tracks.Add(MusicTests.Mp3(Path.Combine(Files.Dir, "Ann/First/1.mp3"), 20, "Alpha", "Ann", "First", "Rock", 1));
				Tracks.Add(MusicTests.Mp3(Path.Combine(Files.Dir, "Ann/First/2.mp3"), 20, "Beta", "Ann", "First", "Rock", 2));
				Tracks.Add(MusicTests.Mp3(Path.Combine(Files.Dir, "Ann/Second/1.mp3"), 20, "Gamma", "Ann", "Second", "Jazz", 1));
				Tracks.Add(MusicTests.Mp3(Path.Combine(Files.Dir, "Bob/Third/1.mp3"), 20, "Delta", "Bob", "Third", "Jazz", 1));
				if (add) SingletonWMPlayer.Instance.AddFilesToLibrary(Tracks);
			}
			public string this[int i] { get { return (string)Tracks[i]; } }
			public void Dispose()
			{
				SingletonWMPlayer.Instance.Stop();
				SingletonWMPlayer.Instance.ClearCurrentPlaylist();
				ArrayList all = new ArrayList(Tracks);
				all.AddRange(Directory.GetFiles(Files.Dir, "*.mp3", SearchOption.AllDirectories));
				SingletonWMPlayer.Instance.RemoveFilesFromLibrary(all);
				Files.Dispose();
			}
		}

		/// <summary>Runs the program behind the licence gate (its main menu shown).</summary>
		static void Run(params Step[] steps)
		{
			Step[] all = new Step[steps.Length + 1];
			all[0] = delegate(BMMainForm form, BMMainFrame frame) { Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.MainMenu)); };
			steps.CopyTo(all, 1);
			BeyondMediaTests.RunBeyondMedia(all);
		}

		[Fact]
		public void MusicBrowsesByArtistAndGenreAndOpensTheSongsOfOne()
		{
			using (Library library = new Library(true))
			{
				TextList list = null;
				Run(
					delegate(BMMainForm form, BMMainFrame frame) { Key(form, Keys.Return); },	// Music
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal("Music", Current(frame));
						MusicScreen music = Screen<MusicScreen>(frame);
						Assert.Equal(new string[] { "Artists", "Albums", "Genres", "Playlists", "Folders", "CDs", "Now Playing" }, Texts(music.MainMenu));
						Assert.Equal("Browse By Artists", music.BrowseByText.Text);
						Assert.False(music.AskAboutSearchMenu.Visible);
						Key(form, Keys.Return);
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal("MusicCategory", Current(frame));
						list = Screen<MusicCategoryScreen>(frame).Menu;
						Assert.Equal(new string[] { "Ann", "Bob" }, Texts(list));
						Key(form, Keys.Down);
						Assert.Equal("Browse By Artist - Bob", Screen<MusicCategoryScreen>(frame).BrowseByText.Text);
						Key(form, Keys.Z);										// queues Bob's songs
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal(new string[] { "Delta" }, Titles(SingletonWMPlayer.Instance.Playlist));
						Assert.Equal("", ((TextImageListItem)list.Items[0]).Image);
						Assert.Equal("SSBM_MusicScreen_FullyQueuedAlbum", ((TextImageListItem)list.Items[1]).Image);
						Key(form, Keys.Return);
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal("SongsScreen", Current(frame));
						MusicSongsScreen songs = Screen<MusicSongsScreen>(frame);
						Assert.Equal(new string[] { "1 - Delta" }, Texts(songs.TrackList));
						Assert.Equal("Browse By Artist - Bob", songs.BrowseByText.Text);
						Assert.Equal("Third", songs.AlbumText.Text);
						Assert.Equal("00:20", songs.DurationText.Text);
						Key(form, Keys.Escape);
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal("MusicCategory", Current(frame));
						Key(form, Keys.Escape);
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal("Music", Current(frame));
						Key(form, Keys.Down, Keys.Down, Keys.Return);
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal(new string[] { "Jazz", "Rock" }, Texts(Screen<MusicCategoryScreen>(frame).Menu));
					});
			}
		}

		static void Jpeg(string path) { using (System.Drawing.Bitmap art = new System.Drawing.Bitmap(8, 8)) art.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg); }
		static AlbumItem Album(MusicAlbumScreen screen, string id)
		{
			for (int i = 0; i < screen.AlbumGrid.Count; i++) if (((AlbumItem)screen.AlbumGrid.GetItem(i)).AlbumID == id) return (AlbumItem)screen.AlbumGrid.GetItem(i);
			return null;
		}

		[Fact]
		public void AlbumsShowTheirArtOpenTheirSongsAndShowWhatIsQueued()
		{
			using (Library library = new Library(true))
			{
				string art = Path.Combine(library.Files.Dir, "Ann/First/Folder.jpg");
				Jpeg(art);
				MusicAlbumScreen albums = null;
				Run(
					(form, frame) => Key(form, Keys.Return),
					(form, frame) => Key(form, Keys.Down, Keys.Return),		// Albums
					(form, frame) =>
					{
						Assert.Equal("MusicAlbum", Current(frame));
						albums = Screen<MusicAlbumScreen>(frame);
						Assert.True(albums.AlbumGrid.AreAlbumsLoaded);
						Assert.Equal("Album 1 of 3", albums.ItemNumText.Text);
						Assert.Equal("Browse By Album - First", albums.BrowseByText.Text);
						SSTexture tex;
						Assert.True(SingletonAlbumCache.Instance.Get("FirstAnn", out tex) && tex.Filename == art, "the album's art, from the album cache");
						Key(form, Keys.Return);
					},
					(form, frame) =>
					{
						MusicSongsScreen songs = Screen<MusicSongsScreen>(frame);
						Assert.Equal("SongsScreen", Current(frame));
						Assert.Equal("Browse By Album - First", songs.BrowseByText.Text);
						Assert.Equal(new string[] { "1 - Alpha", "2 - Beta" }, Texts(songs.TrackList));
						Assert.Equal(art, songs.AlbumArt.Background);
						Assert.Equal("Ann", songs.ArtistText.Text);
						Key(form, Keys.Return);									// queues Alpha
					},
					(form, frame) =>
					{
						TextList tracks = Screen<MusicSongsScreen>(frame).TrackList;
						Assert.Equal(1, SingletonWMPlayer.Instance.Playlist.count);
						Assert.True(((TextImageListItem)tracks.Items[0]).IconWindow.Visible, "check mark on the queued track");
						Assert.False(((TextImageListItem)tracks.Items[1]).IconWindow.Visible);
						Key(form, Keys.Escape);
					},
					(form, frame) =>
					{
						Assert.Equal("MusicAlbum", Current(frame));
						Assert.Equal("SSBM_MusicScreen_PartiallyQueuedAlbum", Album(albums, "FirstAnn").QueuedStateImage);
						Assert.Equal("", Album(albums, "SecondAnn").QueuedStateImage);
						Key(form, Keys.Z);										// queues the whole album
					},
					(form, frame) => Assert.Equal("SSBM_MusicScreen_FullyQueuedAlbum", Album(albums, "FirstAnn").QueuedStateImage));
			}
		}

		[Fact]
		public void SongsPlayAndNowPlayingAndTheMiniHudFollowThePlayer()
		{
			SingletonWMPlayer player = SingletonWMPlayer.Instance;
			MiniMusicHud hud = SingletonMiniMusicHud.Instance;
			using (Library library = new Library(true))
			try
			{
				Run(
					(form, frame) => Key(form, Keys.Return),
					(form, frame) => Key(form, Keys.Return),					// Artists
					(form, frame) => Key(form, Keys.Return),					// Ann
					(form, frame) =>
					{
						Assert.Equal(new string[] { "1 - Alpha", "2 - Beta", "3 - Gamma" }, Texts(Screen<MusicSongsScreen>(frame).TrackList));
						Key(form, Keys.Down, Keys.P);							// plays from Beta
						Assert.True(player.IsPlayingAudio());
						Assert.Equal("Beta", player.Title);
						Key(form, Keys.Escape);
					},
					(form, frame) => Key(form, Keys.Escape),
					(form, frame) =>
					{
						Assert.True(hud.Visible);
						Assert.Equal("2 - Beta - Ann", hud.Title.Text);
						Assert.Equal("PLAY", hud.CurrentState.Text);
						Assert.Equal("0:20", hud.TotalTime.Text);
						for (int i = 0; i < 6; i++) Key(form, Keys.Down);
						Key(form, Keys.Return);									// Now Playing
					},
					(form, frame) =>
					{
						MusicPlayerScreen playing = Screen<MusicPlayerScreen>(frame);
						Assert.Equal("NowPlaying", Current(frame));
						Assert.Equal(new string[] { "1 - Alpha", "2 - Beta", "3 - Gamma" }, Texts(playing.Playlist));
						Assert.Equal(1, playing.Playlist.SelectedIndex);
						Window mark = ((TextImageListItem)playing.Playlist.Items[1]).IconWindow;		// the playing row's mark, drawn at the row's end
						Assert.Equal("Playing.png", mark.Background);
						Assert.True(mark.Bounds.Width > 0 && mark.Bounds.Height > 0);
						Assert.Equal("Current Playlist: 3 Tracks - RalnoVia Beyond Media", playing.BrowseByText.Text);
						Key(form, Keys.OemCloseBrackets);						// next
						Assert.Equal("Gamma", player.Title);
						Key(form, Keys.Space);									// pause
					},
					(form, frame) =>
					{
						Assert.Equal("3 - Gamma - Ann", hud.Title.Text);
						Assert.Equal("PAUSE", hud.CurrentState.Text);
						Assert.True(player.IsPausedAudio());
						Key(form, Keys.Space, Keys.OemOpenBrackets);			// resume, previous
						Assert.Equal("Beta", player.Title);
						Key(form, Keys.OemQuotes);								// fast forward
						Assert.Equal("FFWD", hud.CurrentState.Text);
						Key(form, Keys.OemSemicolon);							// rewind
						Assert.Equal("RWND", hud.CurrentState.Text);
						Key(form, Keys.P);										// play
						Options(form, frame, "Shuffle");
						Assert.True(player.Shuffle);
						bool saved;
						Assert.True(SingletonConfig.Instance.GetPropertyAsBool("ShuffleState", out saved) && saved);
					},
					(form, frame) =>
					{
						Assert.Equal("SHUFFLE", hud.CurrentState.Text);
						Key(form, Keys.R, Keys.S);								// shuffle off, stop
						Assert.False(player.Shuffle);
						Assert.True(player.IsStopped());
						Key(form, Keys.F);										// full-screen visuals hide the HUD
					},
					(form, frame) =>
					{
						Assert.Equal("STOP", hud.CurrentState.Text);
						player.Play();
					},
					(form, frame) =>
					{
						Assert.False(hud.Visible, "hidden behind the full-screen visuals");
						Key(form, Keys.Escape);									// back from full screen
					},
					(form, frame) =>
					{
						Assert.True(hud.Visible);
						Key(form, Keys.S, Keys.S);								// stop, then clear the queue
					},
					(form, frame) =>
					{
						Assert.Equal(0, player.Playlist.count);
						Assert.True(Screen<MusicPlayerScreen>(frame).EmptyMessage.Visible);
					});
			}
			finally { player.Shuffle = false; SingletonConfig.Instance.Remove("ShuffleState"); }
		}

		static void Options(BMMainForm form, BMMainFrame frame, string item)
		{
			Key(form, Keys.Apps);												// the menu key (InputBindings.xml)
			GenericList options = frame.OptionsMenu.List;
			Assert.True(frame.OptionsMenu.Visible);
			for (int i = 0; i < options.Items.Count && ((TextListItem)options.Items[options.SelectedIndex]).Text != item; i++) Key(form, Keys.Down);
			Assert.Equal(item, ((TextListItem)options.Items[options.SelectedIndex]).Text);
			Key(form, Keys.Return);
		}

		[Fact]
		public void NowPlayingSavesTheQueueAsAPlaylistClearsItAndLoadsItAgain()
		{
			SingletonWMPlayer player = SingletonWMPlayer.Instance;
			using (Library library = new Library(true))
			{
				MusicPlayerScreen playing = null;
				player.AddFilesToCurrentPlaylist(new ArrayList(new string[] { library[3], library[0] }));
				Run(
					(form, frame) => Key(form, Keys.Return),
					(form, frame) => { for (int i = 0; i < 6; i++) Key(form, Keys.Down); Key(form, Keys.Return); },
					(form, frame) =>
					{
						playing = Screen<MusicPlayerScreen>(frame);
						Assert.Equal(new string[] { "1 - Delta", "2 - Alpha" }, Texts(playing.Playlist));
						Options(form, frame, "Save playlist");
						Assert.True(playing.EnterPlaylistName.Visible);
						playing.EnterPlaylistName.Text = "Road Trip";
					},
					(form, frame) => Key(form, Keys.Return),						// the entry's Done key
					(form, frame) =>
					{
						Assert.False(playing.EnterPlaylistName.Visible);
						Assert.Contains("Road Trip", (string[])player.GetPlaylists(false).ToArray(typeof(string)));
						Options(form, frame, "Clear playlist");
					},
					(form, frame) =>
					{
						Assert.Equal(0, player.Playlist.count);
						Assert.True(playing.EmptyMessage.Visible);
						Options(form, frame, "Load playlist");
					},
					(form, frame) =>
					{
						Assert.True(playing.LoadPlaylistMenu.Visible);
						GenericList names = playing.LoadPlaylistMenu.List;
						while (((TextListItem)names.Items[names.SelectedIndex]).Text != "Road Trip") Key(form, Keys.Down);
						Key(form, Keys.Return);
					},
					(form, frame) =>
					{
						Assert.Equal(new string[] { "1 - Delta", "2 - Alpha" }, Texts(playing.Playlist));
						Key(form, Keys.Escape);
					},
					(form, frame) => { Key(form, Keys.Up, Keys.Up, Keys.Up); Key(form, Keys.Return); },		// Playlists
					(form, frame) =>
					{
						MusicCategoryScreen lists = Screen<MusicCategoryScreen>(frame);
						Assert.Equal("Playlist", lists.HeaderText.Text);
						while (((TextListItem)lists.Menu.SelectedItem).Text != "Road Trip") Key(form, Keys.Down);
						player.ClearCurrentPlaylist();
						Key(form, Keys.P);
						Assert.Equal(new string[] { "Delta", "Alpha" }, Titles(player.Playlist));
						Assert.True(player.IsPlayingAudio());
					});
			}
		}

		[Fact]
		public void AnEmptyLibraryAsksToSearchAndEmptyListsSaySo()
		{
			Run(
				(form, frame) => Key(form, Keys.Return),
				(form, frame) =>
				{
					MenuBox ask = Screen<MusicScreen>(frame).AskAboutSearchMenu;
					Assert.True(ask.Visible);
					Key(form, Keys.Down, Keys.Return);							// No
				},
				(form, frame) =>
				{
					Assert.False(Screen<MusicScreen>(frame).AskAboutSearchMenu.Visible);
					Assert.False(Screen<MusicScreen>(frame).MusicSearchDialog.Visible);
					Key(form, Keys.Return);										// Artists
				},
				(form, frame) =>
				{
					MusicCategoryScreen artists = Screen<MusicCategoryScreen>(frame);
					Assert.True(artists.EmptyText.Visible);
					Assert.False(artists.Menu.Visible);
					Assert.Equal("There are no items in the Artist category.", artists.EmptyText.Text);
					Key(form, Keys.Escape);
				},
				(form, frame) => { for (int i = 0; i < 5; i++) Key(form, Keys.Down); Key(form, Keys.Return); },	// CDs
				(form, frame) =>
				{
					MusicCDScreen cds = Screen<MusicCDScreen>(frame);
					Assert.Equal("MusicCD", Current(frame));
					Assert.True(cds.EmptyText.Visible);
					Assert.Equal("No CDs were detected", cds.EmptyText.Text);
					Assert.Equal(0, cds.CDList.Items.Count);
					Key(form, Keys.Escape);
				},
				(form, frame) => Assert.Equal("Music", Current(frame)));
		}

		[Fact]
		public void SearchingTheMusicFoldersFromTheMusicScreenFillsTheLibrary()
		{
			using (Library library = new Library(false))
				RunWithMusicDirectory(library.Files.Dir, false,
					(form, frame) => { SingletonMediaSearcher.Instance.Initialize(form); Key(form, Keys.Return); },		// as Main does
					(form, frame) =>
					{
						Assert.True(Screen<MusicScreen>(frame).AskAboutSearchMenu.Visible);
						Key(form, Keys.Return);									// Yes
						Assert.True(Screen<MusicScreen>(frame).MusicSearchDialog.Visible);
					},
					(form, frame) =>
					{
						MusicSearchDialog search = Screen<MusicScreen>(frame).MusicSearchDialog;
						Assert.Equal("Search Complete", search.MessageText);
						Assert.Equal("Done", search.Dialog.CancelButton.Text);
						foreach (string track in library.Tracks) Assert.True(SingletonWMPlayer.Instance.IsFileInLibrary(track));
						Key(form, Keys.Return);									// Done
						Assert.False(search.Visible);
						Key(form, Keys.Return);									// Artists
					},
					(form, frame) =>
					{
						Assert.Equal(new string[] { "Ann", "Bob" }, Texts(Screen<MusicCategoryScreen>(frame).Menu));
						SingletonMediaSearcher.Instance.Initialize(null);
					});
		}

		[Fact]
		public void WatchedMusicFoldersAddNewFilesToTheLibraryAndDropDeletedOnes()
		{
			using (Library library = new Library(true))
			{
				string added = Path.Combine(library.Files.Dir, "Cid/Fourth/1.mp3");
				RunWithMusicDirectory(library.Files.Dir, true,
					(form, frame) =>
					{
						MusicTests.Mp3(added, 5, "Epsilon", "Cid", "Fourth", "Pop", 1);	// a new folder with a song
						File.Delete(library[3]);
					},
					(form, frame) => { },
					(form, frame) => { },
					(form, frame) => { },
					(form, frame) =>
					{
						Assert.True(SingletonWMPlayer.Instance.IsFileInLibrary(added));
						Assert.False(SingletonWMPlayer.Instance.IsFileInLibrary(library[3]));
						Assert.True(SingletonWMPlayer.Instance.IsFileInLibrary(library[0]));
					});
			}
		}

		static string[] Sorted(string[] names) { Array.Sort(names); return names; }

		/// <summary>Moves to the named item of the folder view, from its top.</summary>
		static void Choose(BMMainForm form, BMMainFrame frame, string name)
		{
			IBrowseView view = Screen<MusicBrowserScreen>(frame).Browser.CurrentBrowser;
			for (int i = 0; i < view.Count; i++) Key(form, Keys.Up);
			for (int i = 0; i < view.Count && view.CurrentItem.DisplayName != name; i++) Key(form, Keys.Down);
			Assert.Equal(name, view.CurrentItem.DisplayName);
		}

		[Fact]
		public void FoldersPlayAFileWithItsFolderQueueMoreAndPlayAudioPlaysAFile()
		{
			SingletonWMPlayer player = SingletonWMPlayer.Instance;
			using (Library library = new Library(true))
				RunWithMusicDirectory(Path.Combine(library.Files.Dir, "Ann"), false,
					(form, frame) => Key(form, Keys.Return),
					(form, frame) => { for (int i = 0; i < 4; i++) Key(form, Keys.Down); Key(form, Keys.Return); },	// Folders
					(form, frame) =>
					{
						Assert.Equal("MusicBrowser", Current(frame));
						Choose(form, frame, "First");							// the music folder's folders
						Key(form, Keys.Return);
					},
					(form, frame) =>
					{
						Choose(form, frame, "2.mp3");
						Key(form, Keys.Return);									// plays 2.mp3 with its folder
						Assert.Equal(new string[] { "Alpha", "Beta" }, Sorted(Titles(player.Playlist)));	// in the folder's order
						Assert.Equal("Beta", player.Title);
						Key(form, Keys.Escape);									// back up
					},
					(form, frame) =>
					{
						Choose(form, frame, "Second");
						Key(form, Keys.Z);										// queues the folder's songs
						Assert.Equal(new string[] { "Alpha", "Beta", "Gamma" }, Sorted(Titles(player.Playlist)));
						player.Stop();
						Uri here = new Uri(Environment.CurrentDirectory + "/");	// a path as the command line takes it (a leading / is a switch)
						string relative = Uri.UnescapeDataString(here.MakeRelativeUri(new Uri(library[3])).ToString());
						BeyondMediaTests.HandleCommandLine(form, "-playaudio " + relative);
					},
					(form, frame) =>
					{
						Assert.Equal("Music", Current(frame));
						Assert.Equal(new string[] { "Delta" }, Titles(player.Playlist));
						Assert.Equal("Delta", player.Title);
						Assert.True(player.IsPlayingAudio());
					});
		}
	}
}
