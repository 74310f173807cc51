using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using RalnoVia.BeyondMedia;
using RalnoVia.ViewScape.Widgets;
using Xunit;
using static BeyondMedia.Tests.BeyondMediaTests;

namespace BeyondMedia.Tests
{
	/// <summary>The video, DVD, photo, Spotlight and pitch screens in the running program, started behind the licence gate.</summary>
	public class VideoScreenTests
	{
		const long Second = 10000000;

		static string SettingsFile
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "BeyondMediaSettings.xml"); }
		}

		/// <summary>Runs Beyond Media with these settings added to the shipped ones (put back afterwards).</summary>
		static void RunWithSettings(string settings, params Step[] steps)
		{
			string shipped = File.ReadAllText(SettingsFile);
			File.WriteAllText(SettingsFile, shipped.Replace("</PropertyBag>", settings + "</PropertyBag>"));
			try { RunBeyondMedia(steps); }
			finally { File.WriteAllText(SettingsFile, shipped); }
		}

		static string Directories(string name, string dir)
		{
			return "<PropertyArray><Name>" + name + "</Name><Value>" + dir + "</Value></PropertyArray>";
		}

		static object Screen(BMMainFrame frame)
		{
			return Field(frame, "_currentScreen");
		}

		/// <summary>Behind the gate, then the main menu's item at this place.</summary>
		static Step[] FromMainMenu(int item, params Step[] steps)
		{
			Step[] all = new Step[steps.Length + 2];
			all[0] = delegate(BMMainForm form, BMMainFrame frame) { Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.MainMenu)); };
			all[1] = delegate(BMMainForm form, BMMainFrame frame)
			{
				for (int i = 0; i < item; i++)
					Key(form, Keys.Down);
				Key(form, Keys.Return);
			};
			steps.CopyTo(all, 2);
			return all;
		}

		/// <summary>Selects the browser's item of that name and opens it with Return.</summary>
		static void Open(BMMainForm form, FileBrowser browser, string name)
		{
			IBrowseView view = browser.CurrentBrowser;
			StringBuilder names = new StringBuilder();
			for (int i = 0; i < view.Count; i++)
			{
				names.Append(view.GetFileItem(i).DisplayName).Append('|');
				if (view.GetFileItem(i).DisplayName == name)
				{
					view.CurrentIndex = i;
					Key(form, Keys.Return);
					return;
				}
			}
			throw new Exception(name + " is not listed: " + names);
		}

		[Fact]
		public void VideosFromTheMainMenuPlayAFilePauseSkipToTheEndDialogAndGoBack()
		{
			using (TestFiles files = new TestFiles())
			{
				Directory.CreateDirectory(Path.Combine(files.Dir, "Movies"));
				VideoTests.WriteWav(files, "Movies/clip.avi", 10);
				VideoPlayer player = null;
				long paused = 0;
				RunWithSettings(Directories("VideoDirectories", files.Dir), FromMainMenu(2,
					(form, frame) => Open(form, ((VideoBrowserScreen)Screen(frame)).Browser, "Movies"),
					(form, frame) => Open(form, ((VideoBrowserScreen)Screen(frame)).Browser, "clip.avi"),
					(form, frame) =>
					{
						Assert.Equal("VideoPlayerScreen", Field(frame, "_currentScreenID"));
						player = ((VideoPlayerScreen)Screen(frame)).VideoPlayer;
						Assert.True(Shown(form));
						Assert.Equal("clip.avi", player.Hud.Title.Text);
						Assert.InRange(player.Position, 1, 2 * Second);
						Key(form, Keys.Space);
						paused = player.Position;
					},
					(form, frame) =>
					{
						Assert.Equal(paused, player.Position);
						Key(form, Keys.Space);
						Key(form, Keys.OemPeriod);					// skip 30 s: past the end
					},
					(form, frame) =>
					{
						Assert.True(player.EndDialog.Visible);
						Assert.NotEqual(Color.Black.ToArgb(), CenterOnScreen(form).ToArgb());		// the dialog is drawn over the movie's window
						Key(form, Keys.Escape);
					},
					(form, frame) =>
					{
						Assert.Equal("Videos", Field(frame, "_currentScreenID"));
					}));
			}
		}

		[Fact]
		public void AVideoThePlayerCannotOpenShowsTheErrorDialog()
		{
			using (TestFiles files = new TestFiles())
			{
				files.Write("broken.avi", "not a video");
				VideoPlayer player = null;
				RunWithSettings(Directories("VideoDirectories", files.Dir), FromMainMenu(2,
					(form, frame) => Open(form, ((VideoBrowserScreen)Screen(frame)).Browser, "broken.avi"),
					(form, frame) =>
					{
						Assert.Equal("VideoPlayerScreen", Field(frame, "_currentScreenID"));
						player = ((VideoPlayerScreen)Screen(frame)).VideoPlayer;
						Assert.False(Shown(form));
						Assert.True(player.ErrorDialog.Visible);
						Assert.Equal("Unable to play the selected file", player.ErrorDialog.Message);
						Key(form, Keys.Return);					// Return to the videos
					},
					(form, frame) => Assert.Equal("Videos", Field(frame, "_currentScreenID"))));
			}
		}

		[Fact]
		public void PlayVideoAndStopVideoSwitchesOpenAndCloseTheVideoPlayer()
		{
			using (TestFiles files = new TestFiles())
			{
				// a path the command line reads as a value, not a switch
				string clip = MakeRelative(VideoTests.WriteWav(files, "clip.avi", 10));
				VideoPlayer player = null;
				RunBeyondMedia(
					(form, frame) => HandleCommandLine(form, "-playvideo " + clip),
					(form, frame) =>
					{
						Assert.Equal("VideoPlayerScreen", Field(frame, "_currentScreenID"));
						player = ((VideoPlayerScreen)Screen(frame)).VideoPlayer;
						Assert.True(Shown(form));
						HandleCommandLine(form, "-stopvideo");
						Assert.False(Shown(form));
					});
			}
		}

		/// <summary>Whether a video is on the form (the player's movie panel).</summary>
		static bool Shown(Form form)
		{
			return Movie(form) != null;
		}

		static MoviePanel Movie(Form form)
		{
			foreach (Control control in form.Controls)
				if (control is MoviePanel)
					return (MoviePanel)control;
			return null;
		}

		/// <summary>The pixel the X server shows at the centre of the movie's window.</summary>
		static Color CenterOnScreen(Form form)
		{
			MoviePanel movie = Movie(form);
			using (Bitmap shot = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(shot))
					g.CopyFromScreen(movie.PointToScreen(new Point(movie.Width / 2, movie.Height / 2)), Point.Empty, shot.Size);
				return shot.GetPixel(0, 0);
			}
		}

		static string MakeRelative(string path)
		{
			Uri from = new Uri(Environment.CurrentDirectory + "/");
			return Uri.UnescapeDataString(from.MakeRelativeUri(new Uri(path)).ToString());
		}

		[Fact]
		public void TheDvdScreenShowsItsUpgradeMessageAndPlaysNothingWithTheRefusingLicence()
		{
			using (TestFiles files = new TestFiles())
			{
				Directory.CreateDirectory(Path.Combine(files.Dir, "VIDEO_TS"));
				files.Write("VIDEO_TS/VTS_01_1.VOB", "");
				DVDScreen screen = null;
				RunBeyondMedia(FromMainMenu(3,
					(form, frame) =>
					{
						Assert.Equal("DVD", Field(frame, "_currentScreenID"));
						screen = (DVDScreen)Screen(frame);
						Assert.True(screen.TrialBox.Visible);
						Assert.Equal("Upgrade Beyond Media for DVD support with Dolby Digital sound.", screen.TrialBox.Message);
						Assert.False(screen.DVDPlayer.Open);
						Key(form, Keys.Return);					// Ok
					},
					(form, frame) =>
					{
						Assert.Equal("MainMenu", Field(frame, "_currentScreenID"));
						HandleCommandLine(form, "-playdvd " + MakeRelative(files.Dir));
					},
					(form, frame) =>
					{
						Assert.Equal("DVD", Field(frame, "_currentScreenID"));
						Assert.True(screen.TrialBox.Visible);	// still refused
						Assert.False(screen.DVDPlayer.Open);
						Key(form, Keys.Return);
					},
					(form, frame) =>
					{
						Assert.Equal("MainMenu", Field(frame, "_currentScreenID"));
						Key(form, Keys.F9);						// the DVD jump key
					},
					(form, frame) =>
					{
						Assert.Equal("DVD", Field(frame, "_currentScreenID"));
						Assert.False(screen.DVDPlayer.Open);
					}));
			}
		}

		[Fact]
		public void PhotosFromTheMainMenuOpenAPhotoInTheSlideShowAndLeaveIt()
		{
			using (TestFiles files = new TestFiles())
			{
				foreach (string name in new string[] { "a.png", "b.png", "c.png" })
					using (Bitmap bitmap = new Bitmap(32, 24))
						bitmap.Save(Path.Combine(files.Dir, name), ImageFormat.Png);
				RunWithSettings(Directories("PhotoDirectories", files.Dir), FromMainMenu(1,
					(form, frame) => Open(form, ((PhotoScreen)Screen(frame)).Browser, "b.png"),
					(form, frame) =>
					{
						Assert.Equal("PhotoSlideShow", Field(frame, "_currentScreenID"));
						SlideShow show = null;
						foreach (Window child in (Window)Screen(frame))
							show = child as SlideShow ?? show;
						Assert.Equal(3, show.Photos.Count);
						Assert.Equal("b.png", Path.GetFileName((string)show.Photos[show.Selection]));
						Assert.True(show.Paused);				// opened, not played
						Key(form, Keys.Right);
					},
					(form, frame) =>
					{
						SlideShow show = null;
						foreach (Window child in (Window)Screen(frame))
							show = child as SlideShow ?? show;
						Assert.NotEqual("b.png", Path.GetFileName((string)show.Photos[show.Selection]));
						Key(form, Keys.Escape);
					},
					(form, frame) => Assert.NotEqual("PhotoSlideShow", Field(frame, "_currentScreenID"))));
			}
		}

		/// <summary>The Spotlight page on the form, over the frame.</summary>
		static Control SpotlightShown(Form form)
		{
			foreach (Control control in form.Controls)
				if (control is SpotlightPanel)
					return control;
			return null;
		}

		[Fact]
		public void ASpotlightPageThatCannotLoadShowsItsError()
		{
			string missing = new Uri(Path.Combine(Path.GetTempPath(), "no-such-spotlight.html")).AbsoluteUri;
			RunBeyondMedia(
				(form, frame) => new ShowScreen("Spotlight", missing).Execute(),
				(form, frame) =>
				{
					SpotlightScreen screen = (SpotlightScreen)Screen(frame);
					Assert.True(screen.StatusMsg.Visible);
					Assert.Equal("Unable to load RalnoVia Spotlight location: " + missing, screen.StatusMsg.Text);
					Assert.Null(SpotlightShown(form));
				});
		}

		[Fact]
		public void LeavingASpotlightPageWithEscapeGivesTheKeysBackToTheMenu()
		{
			string page = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "Spotlight", "index.html")).AbsoluteUri;
			Control shown = null;
			RunBeyondMedia(
				(form, frame) => Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.MainMenu)),
				(form, frame) => new ShowScreen("Spotlight", page).Execute(),
				(form, frame) =>
				{
					shown = (Control)Field(Screen(frame), "_spotlight");
					Assert.True(form.Controls.Contains(shown) && shown.ContainsFocus);		// the page is up and has the keys
					Key(form, Keys.Escape);
				},
				(form, frame) =>
				{
					Assert.Equal("MainMenu", Field(frame, "_currentScreenID"));
					Assert.False(form.Controls.Contains(shown));
					Assert.True(form.ActiveControl.Focused);
					Assert.Equal("RenderTarget", form.ActiveControl.GetType().Name);		// the frame's area has the keys
				});
		}

		[Fact]
		public void ThePitchScreenMovesBetweenItsButtonsAndNotNowLeaves()
		{
			PitchScreen screen = null;
			RunBeyondMedia(
				(form, frame) => Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.MainMenu)),
				(form, frame) => Key(form, Keys.F1),
				(form, frame) =>
				{
					Assert.Equal("Pitch", Field(frame, "_currentScreenID"));
					screen = (PitchScreen)Screen(frame);
					Assert.Equal("http://127.0.0.1/buy", screen.BuyNowURL);
					Assert.Equal("http://127.0.0.1/learn", screen.LearnMoreURL);
					Key(form, Keys.Right);
					Assert.Same(screen.NotNowButton, screen.FocusWindow);
					Key(form, Keys.Return);
				},
				(form, frame) => Assert.Equal("MainMenu", Field(frame, "_currentScreenID")));
		}
	}
}
