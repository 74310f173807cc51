using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.MediaPlayer.Interop;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Xunit;

namespace BeyondMedia.Tests
{
	public class MusicTests
	{
		// Writes `seconds` of silent MPEG-1 Layer III (128 kbit/s, 44.1 kHz, mono: 417-byte frames), then tags it. All tag arguments null = untagged.
		internal static string Mp3(string path, double seconds, string title, string artist, string album, string genre, uint track)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			int frames = (int)Math.Ceiling(seconds * 44100 / 1152);
			var frame = new byte[417];
			frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90; frame[3] = 0xC0;
			using (var fs = File.Create(path)) for (int i = 0; i < frames; i++) fs.Write(frame, 0, frame.Length);
			if (title == null && artist == null && album == null && genre == null) return path;
			using (var f = TagLib.File.Create(path))
			{
				if (title != null) f.Tag.Title = title; if (artist != null) f.Tag.Performers = new[] { artist };
				if (album != null) f.Tag.Album = album; if (genre != null) f.Tag.Genres = new[] { genre };
				if (track > 0) f.Tag.Track = track; f.Save();
			}
			return path;
		}

		static string Mp3(string path) { return Mp3(path, 1, null, null, null, null, 0); }
		static void WriteFile(string path, int size) { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllBytes(path, new byte[size]); }
		static string[] L(ArrayList list) { return (string[])list.ToArray(typeof(string)); }
		static void RemoveFromLibrary(TestFiles files) { SingletonWMPlayer.Instance.RemoveFilesFromLibrary(new ArrayList(Directory.GetFiles(files.Dir, "*.mp3", SearchOption.AllDirectories))); }

		/// <summary>Runs the message loop until the condition holds (or 5 s pass).</summary>
		internal static bool WaitFor(Func<bool> condition)
		{
			for (Stopwatch sw = Stopwatch.StartNew(); !condition() && sw.ElapsedMilliseconds < 5000; Thread.Sleep(10)) Application.DoEvents();
			return condition();
		}

		static string[] Names(IWMPPlaylist playlist)
		{
			string[] names = new string[playlist.count];
			for (int i = 0; i < names.Length; i++) names[i] = playlist.get_Item(i).name;
			Array.Sort(names);
			return names;
		}

		/// <summary>The queue row MusicPlayerScreen marks as playing: the playlist item identical to the current media.</summary>
		static int NowPlayingIndex(SingletonWMPlayer player)
		{
			for (int i = 0; i < player.Playlist.count; i++) if (player.CurrentMedia.get_isIdentical(player.Playlist.get_Item(i))) return i;
			return -1;
		}

		/// <summary>Puts the position 0.2 s before the end of the item, then lets time pass until the condition holds.</summary>
		static void PlayToEnd(SingletonWMPlayer player, Func<bool> until) { player.Position = player.Duration - 2000000; Assert.True(WaitFor(until)); }

		[Fact]
		public void PlayerQueuesPlaysPausesSkipsShufflesAndRepeats()
		{
			SingletonWMPlayer player = SingletonWMPlayer.Instance;
			int newMedia = 0;
			EventHandler onNewMedia = delegate { newMedia++; };
			player.NewMedia += onNewMedia;
			using (TestFiles files = new TestFiles())
			try
			{
				// tagged track numbers differ from the queue order: Track is the 1-based place in the queue
				ArrayList queue = new ArrayList(new string[] { Mp3(Path.Combine(files.Dir, "one.mp3"), 5, "One", "Ann", "First", "Rock", 3),
					Mp3(Path.Combine(files.Dir, "two.mp3"), 5, "Two", "Ann", "First", "Rock", 1), Mp3(Path.Combine(files.Dir, "three.mp3"), 5, "Three", "Bob", "Second", "Jazz", 2) });
				Assert.True(player.PlayFiles(queue));
				Assert.Equal("RalnoVia Beyond Media 3", player.Playlist.name + " " + player.Playlist.count);
				Assert.True(player.IsQueuingSongs && player.IsPlayingAudio());
				Assert.Equal("One by Ann, track 1, 0:05", player.Title + " by " + player.Artist + ", track " + player.Track + ", " + player.DurationString);
				Assert.True(WaitFor(() => player.Position > 3000000));
				player.Pause();
				Assert.True(player.IsPausedAudio());
				long paused = player.Position;
				Thread.Sleep(300);
				Assert.Equal(paused, player.Position);
				player.Play();
				Assert.True(WaitFor(() => player.Position > paused + 1000000));
				int media = newMedia;
				player.NextTrack();
				Assert.True(newMedia > media);
				Assert.Equal("Two 2", player.Title + " " + player.Track);
				player.PrevTrack();
				Assert.Equal("One", player.Title);
				player.NextTrack(); player.NextTrack();
				Assert.Equal("Three 3", player.Title + " " + player.Track);
				Assert.Equal(2, NowPlayingIndex(player));
				// repeat on (the player's default): the last item's end goes on with the first
				PlayToEnd(player, () => player.Title == "One");
				Assert.True(player.IsPlayingAudio() && NowPlayingIndex(player) == 0);
				PlayToEnd(player, () => player.Title == "Two");
				// repeat off: the last item's end stops on the first
				player.SetMode("loop", false);
				player.NextTrack();
				PlayToEnd(player, () => player.IsStopped());
				Assert.Equal("One", player.Title);
				player.SetMode("loop", true);
				// shuffle: each round plays every item once, not always in queue order (20 rounds in order: 1 in a million)
				player.Shuffle = true;
				Assert.True(player.Shuffle);
				bool outOfOrder = false;
				for (int round = 0; round < 20; round++)
				{
					player.PlayCurrentIndex(0);
					player.NextTrack();
					string[] titles = { "One", player.Title, null };
					player.NextTrack();
					titles[2] = player.Title;
					outOfOrder |= titles[1] != "Two";
					Array.Sort(titles);
					Assert.Equal(new string[] { "One", "Three", "Two" }, titles);
				}
				Assert.True(outOfOrder);
				player.Shuffle = false;
				player.PlayCurrentIndex(0);
				player.NextTrack();
				Assert.Equal("Two", player.Title);
				player.Stop();
				Assert.True(player.IsStopped() && player.Time == string.Empty);
			}
			finally { player.NewMedia -= onNewMedia; player.Shuffle = false; player.SetMode("loop", true); player.ClearCurrentPlaylist(); }
		}

		[Fact]
		public void LibraryListsArtistsAlbumsGenresAndPlaylistsFromTags()
		{
			SingletonWMPlayer player = SingletonWMPlayer.Instance;
			ArrayList added = new ArrayList(), removed = new ArrayList();
			LibraryChangedHandler onChange = delegate(object sender, LibraryChangedEventArgs e) { (e.ChangeType == LibraryChangeType.FilesAdded ? added : removed).AddRange(e.Changes); };
			player.LibraryChanged += onChange;
			using (TestFiles files = new TestFiles())
			try
			{
				string a = Mp3(Path.Combine(files.Dir, "a.mp3"), 1, "Alpha", "Ann Lib", "First Lib", "Rock Lib", 1);
				string b = Mp3(Path.Combine(files.Dir, "b.mp3"), 1, "Beta", "Ann Lib", "First Lib", "Rock Lib", 2);
				string c = Mp3(Path.Combine(files.Dir, "c.mp3"), 1, "Gamma", "Bob Lib", "Second Lib", "Jazz Lib", 1);
				string d = Mp3(Path.Combine(files.Dir, "untagged.mp3"));
				files.Write("notes.txt", "not music");
				// as MusicScreen.AddFilesRecursive: the audio files not yet in the library
				ArrayList toAdd = new ArrayList();
				foreach (string path in Directory.GetFiles(files.Dir))
					if (player.IsAudioFile(path) && !player.IsFileInLibrary(path)) toAdd.Add(path);
				toAdd.Sort();
				Assert.Equal(new object[] { a, b, c, d }, toAdd.ToArray());
				player.AddFilesToLibrary(toAdd);
				Assert.Equal(toAdd.ToArray(), added.ToArray());
				foreach (string path in toAdd) Assert.True(player.IsFileInLibrary(path));
				// the untagged file is listed as "Unknown" (FillHelper), which MusicCategoryScreen asks for as ""; it is named after the file
				foreach (string artist in new string[] { "Ann Lib", "Bob Lib", "Unknown" }) Assert.Contains(artist, L(player.GetArtists()));
				foreach (string genre in new string[] { "Rock Lib", "Jazz Lib", "Unknown" }) Assert.Contains(genre, L(player.GetGenres()));
				foreach (string album in new string[] { "First LibAnn Lib", "Second LibBob Lib", "Unknown" }) Assert.Contains(album, L(player.GetAlbumIDs()));
				Assert.Equal("First Lib", player.GetAlbumNameFromID("First LibAnn Lib"));
				Assert.Equal(new string[] { "Alpha", "Beta" }, Names(player.GetAlbumPlaylist("First LibAnn Lib")));
				Assert.Equal(new string[] { "Alpha", "Beta" }, Names(player.GetArtistPlaylist("Ann Lib")));
				Assert.Equal(new string[] { "Gamma" }, Names(player.GetGenrePlaylist("Jazz Lib")));
				Assert.Contains("untagged", Names(player.GetArtistPlaylist("")));
				// a saved queue is listed among the playlists (MusicCategoryScreen, MusicPlayerScreen)
				player.ClearCurrentPlaylist();
				player.AddPlaylistToCurrentPlaylist(player.GetGenrePlaylist("Rock Lib"));
				Assert.True(player.SaveCurrentPlaylist("Music Test Playlist"));
				Assert.Contains("Music Test Playlist", L(player.GetPlaylists(false)));
				Assert.Equal(new string[] { "Alpha", "Beta" }, Names(player.GetPlaylistPlaylist("Music Test Playlist")));
				player.RemoveFileFromLibrary(c);
				Assert.Equal(new object[] { c }, removed.ToArray());
				Assert.False(player.IsFileInLibrary(c));
				Assert.DoesNotContain("Bob Lib", L(player.GetArtists()));
				Assert.DoesNotContain("Jazz Lib", L(player.GetGenres()));
				Assert.Equal(0, player.GetGenrePlaylist("Jazz Lib").count);
			}
			finally { player.LibraryChanged -= onChange; player.ClearCurrentPlaylist(); RemoveFromLibrary(files); }
		}

		/// <summary>SingletonMediaSearcher set up as BMMainForm (Initialize with a form that has a handle), a skin (audio added to the library
		/// when at least 1000 bytes; video also found by folder name; image) and MusicSearchDialog.StartSearch do, recording what it reports.</summary>
		sealed class Search : IDisposable
		{
			public ArrayList Found = new ArrayList(), Searched = new ArrayList(), Progress = new ArrayList(), Statuses = new ArrayList();
			public int Completions;
			Form _form = new Form();
			MediaSearcher _searcher = SingletonMediaSearcher.Instance;
			public Search(string dir)
			{
				IntPtr handle = _form.Handle;
				_searcher.Initialize(_form);
				MediaTypeInfo audio = new MediaTypeInfo(), video = new MediaTypeInfo(), image = new MediaTypeInfo();
				audio.MediaType = "audio"; audio.AddToLibrary = true; audio.MinFileSize = 1000;
				audio.SearchFilters = MediaSearchFilter.ConfigMinFileSize | MediaSearchFilter.MinFileSize | MediaSearchFilter.Density;
				video.MediaType = "video"; video.NameHints = "Video,Movie"; video.SearchFilters = MediaSearchFilter.NameHints | MediaSearchFilter.Density;
				image.MediaType = "image";
				_searcher.MediaTypes = new ArrayList(new MediaTypeInfo[] { audio, video, image });
				foreach (MediaTypeInfo type in _searcher.MediaTypes) _searcher.AddDirectoryHandler(type.MediaType, OnFound);
				_searcher.SearchDirectories.Clear(); _searcher.SearchDirectories.Add(dir);
				_searcher.Progress += OnProgress; _searcher.Complete += OnComplete;
				_searcher.SearchingDirectory += OnSearching; _searcher.StatusChanged += OnStatus;
			}

			public void Clear() { Found.Clear(); Searched.Clear(); Progress.Clear(); Statuses.Clear(); }
			public void Run() { int completions = Completions; _searcher.Start(); Assert.True(WaitFor(() => Completions > completions && !_searcher.IsSearchRunning)); }
			void OnFound(string type, string path) { Found.Add(type + " " + path); }
			void OnProgress(int done, int total) { Progress.Add(done + "/" + total); }
			void OnSearching(string path) { Searched.Add(path); }
			void OnStatus(SearchStatus status) { Statuses.Add(status); }
			void OnComplete(object sender, EventArgs e) { Completions++; }
			public void Dispose()
			{
				_searcher.Progress -= OnProgress; _searcher.Complete -= OnComplete;
				_searcher.SearchingDirectory -= OnSearching; _searcher.StatusChanged -= OnStatus;
				_searcher.Initialize(null); _form.Dispose();
			}
		}

		[Fact]
		public void SearchFindsMediaFoldersAddsTheAudioFilesToTheLibraryAndCancels()
		{
			MediaSearcher searcher = SingletonMediaSearcher.Instance;
			// the first batch of files reaching the library is the moment the user cancels (MusicSearchDialog.Dialog_Cancel)
			LibraryChangedHandler cancel = delegate { if (searcher.IsSearchRunning) searcher.Cancel(); };
			using (TestFiles files = new TestFiles())
			try
			{
				string root = Path.Combine(files.Dir, "root"), music = Path.Combine(root, "Music");
				string[] audio = new string[33];
				string[] paths = { "Music/s0.mp3", "Music/s1.mp3", "Music/s2.mp3", "Music/Album/t0.mp3", "Music/Album/t1.mp3", "Docs/Songs/u0.mp3", "Docs/Songs/u1.mp3", "Docs/lone.mp3" };
				for (int i = 0; i < audio.Length; i++) audio[i] = Mp3(Path.Combine(root, i < paths.Length ? paths[i] : "Many/m" + i + ".mp3"));
				WriteFile(Path.Combine(music, "tiny.mp3"), 100); WriteFile(Path.Combine(music, "readme.txt"), 10);
				for (int i = 0; i < 4; i++) WriteFile(Path.Combine(root, "Docs/d" + i + ".txt"), 10); // Docs: 3 of 7 files are audio
				for (int i = 0; i < 2; i++) WriteFile(Path.Combine(root, "Photos/p" + i + ".jpg"), 2000);
				WriteFile(Path.Combine(root, "MyVideos/2009/clip.avi"), 5000);
				using (Search search = new Search(root))
				{
					SingletonWMPlayer.Instance.LibraryChanged += cancel;
					search.Run();
					SingletonWMPlayer.Instance.LibraryChanged -= cancel;
					Assert.True(searcher.SearchWasCanceled);
					Assert.Equal(new object[] { SearchStatus.GatheringData, SearchStatus.Searching, SearchStatus.Canceling, SearchStatus.Complete }, search.Statuses.ToArray());
					// files reach the library in batches of 21: nothing after the first batch was looked at
					Assert.Equal(21, Array.FindAll(audio, SingletonWMPlayer.Instance.IsFileInLibrary).Length);
					search.Clear();
					search.Run();
					Assert.True(searcher.SeachHasCompleted && !searcher.SearchWasCanceled);
					Assert.Equal(new object[] { SearchStatus.GatheringData, SearchStatus.Searching, SearchStatus.Complete }, search.Statuses.ToArray());
					search.Found.Sort();
					Assert.Equal(new object[] { "audio " + Path.Combine(root, "Docs/Songs"), "audio " + Path.Combine(root, "Many"), "audio " + music,
						"image " + Path.Combine(root, "Photos"), "video " + Path.Combine(root, "MyVideos") }, search.Found.ToArray());
					Assert.Contains(Path.Combine(music, "Album"), L(search.Searched));
					// the search folder and its five folders, then the end
					Assert.Equal(new object[] { "1/6", "2/6", "3/6", "4/6", "5/6", "6/6", "6/6" }, search.Progress.ToArray());
				}
				Assert.Equal(audio.Length, Array.FindAll(audio, SingletonWMPlayer.Instance.IsFileInLibrary).Length);
				Assert.False(SingletonWMPlayer.Instance.IsFileInLibrary(Path.Combine(music, "tiny.mp3")));
			}
			finally { SingletonWMPlayer.Instance.LibraryChanged -= cancel; RemoveFromLibrary(files); }
		}
	}
}
