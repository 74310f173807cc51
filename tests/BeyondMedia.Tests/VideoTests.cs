using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Xunit;

namespace BeyondMedia.Tests
{
	/// <summary>A program form that also keeps full-size photos, as BMMainForm does.</summary>
	public class PhotoForm : SkinForm
	{
		public PhotoForm(string skinsDir) : base(skinsDir) { }

		protected override void InitializeDeviceObjects()
		{
			base.InitializeDeviceObjects();
			SingletonFullPhotoCache.Instance.Initialize();
			SingletonFullPhotoCache.Instance.InitializeDeviceObjects(D3Device);
		}

		protected override void DeleteDeviceObjects(object sender, EventArgs e)
		{
			SingletonFullPhotoCache.Instance.DeleteDeviceObjects(sender, e);
			base.DeleteDeviceObjects(sender, e);
		}
	}

	/// <summary>The video, DVD and photo slide show jobs, each hosted in a running program form and driven by keys.</summary>
	public class VideoTests
	{
		const long Second = 10000000;

		static PhotoForm Form(TestFiles files)
		{
			files.Write("Plain.xml", "<Skin><ScreenPath Path=\"Plain\"/></Skin>");
			Directory.CreateDirectory(Path.Combine(files.Dir, "Plain"));
			files.Write("Plain/MainFrame.xml", "<?Mapping XmlNamespace=\"test\" ClrNamespace=\"BeyondMedia.Tests\" Assembly=\"BeyondMedia.Tests\"?>"
				+ "<Window xmlns:t=\"test\"><t:TestScreen ID=\"Main\" X=\"0\" Y=\"0\" Width=\"640\" Height=\"480\" SkinFilePath=\"Main.xaml\"/></Window>");
			files.Write("Plain/Main.xaml", "<Window/>");
			PhotoForm form = new PhotoForm(files.Dir);
			Assert.True(form.CreateGraphicsEnvironment());
			return form;
		}

		/// <summary>Runs the form loop taking the steps in turn, each until it says it is done; closes the form and gives the steps left undone.</summary>
		static int Run(SkinForm form, int seconds, params Func<bool>[] steps)
		{
			Queue queue = new Queue(steps);
			Exception failure = null;
			DateTime until = DateTime.Now.AddSeconds(seconds);
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				if (form.IsDisposed || !form.Visible)
					return;
				try
				{
					while (queue.Count > 0 && ((Func<bool>)queue.Peek())())
						queue.Dequeue();
				}
				catch (Exception e)
				{
					failure = e;
				}
				if (queue.Count == 0 || failure != null || DateTime.Now > until)
					form.Close();
			};
			timer.Start();
			try { form.Run(); }
			finally { timer.Stop(); timer.Dispose(); }
			if (failure != null)
				throw new Exception("A step failed", failure);
			return queue.Count;
		}

		/// <summary>A step that waits until it is ready, then acts.</summary>
		static Func<bool> When(Func<bool> ready, Action act)
		{
			return delegate { if (!ready()) return false; act(); return true; };
		}

		static void Key(SkinForm form, Keys key)
		{
			form.Raise(form, "OnKeyDown", new KeyEventArgs(key));
		}

		static Control Panel(Form form)
		{
			foreach (Control control in form.Controls)
				if (control is MoviePanel)
					return control;
			return null;
		}

		/// <summary>A silent WAV file (8 kHz mono 16-bit) whose duration TagLib and the DirectShow stand-in read.</summary>
		internal static string WriteWav(TestFiles files, string name, int seconds)
		{
			string path = Path.Combine(files.Dir, name);
			int size = 16000 * seconds;
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + size); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
				w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
				w.Write(Encoding.ASCII.GetBytes("data")); w.Write(size); w.Write(new byte[size]);
			}
			return path;
		}

		[Fact]
		public void VideoPlayerPlaysPausesSkipsAndOffersItsEndDialog()
		{
			using (TestFiles files = new TestFiles())
			using (PhotoForm form = Form(files))
			{
				string clip = WriteWav(files, "clip.wav", 40);
				// as VideoPlayerScreen hosts it
				VideoPlayer player = new VideoPlayer();
				((SkinFrame)form.MainFrame).Screen.Add(player);
				player.Bounds = new Rectangle(0, 0, 640, 480);
				player.Focus();
				int exits = 0;
				player.Exit += delegate { exits++; player.CloseFile(); player.Visible = false; };
				int hudEvents = 0;
				bool hudEventsMatchTheHud = true;
				player.Hud.ShowHud += delegate { hudEvents++; hudEventsMatchTheHud &= player.Hud.Visible; };
				player.Hud.HideHud += delegate { hudEvents++; hudEventsMatchTheHud &= !player.Hud.Visible; };
				VideoPlayer.GraphBuildStatus status = VideoPlayer.GraphBuildStatus.UnknownFailure;
				long duration = 0, paused = 0, stillPaused = 0, forward = 0, back = 0;
				bool shown = false, endShown = false, removed = false;
				DateTime pausedAt = DateTime.MaxValue;

				int left = Run(form, 20,
					When(() => true, () => { status = player.OpenFile(clip); player.Visible = true; shown = Panel(form) != null; duration = player.Duration; Key(form, Keys.I); }),
					When(() => !player.Hud.Visible, () => Key(form, Keys.I)),
					When(() => player.Position >= Second / 2, () => { Key(form, Keys.Space); paused = player.Position; pausedAt = DateTime.Now; }),
					When(() => DateTime.Now >= pausedAt.AddMilliseconds(500), () =>
					{
						stillPaused = player.Position;
						Key(form, Keys.Space);
						Key(form, Keys.OemPeriod);
						forward = player.Position;
						Key(form, Keys.Oemcomma);
						back = player.Position;
						Key(form, Keys.OemPeriod);
					}),
					When(() => player.EndDialog.Visible, () => { endShown = true; }),
					When(() => true, () => { Key(form, Keys.Escape); removed = Panel(form) == null; }));

				Assert.Equal(VideoPlayer.GraphBuildStatus.OK, status);
				Assert.Equal(0, left);
				Assert.True(shown, "the video control is on the form");
				Assert.Equal("clip.wav", player.Hud.Title.Text);
				Assert.True(hudEvents >= 2, "the HUD was hidden and shown again");
				Assert.True(hudEventsMatchTheHud, "ShowHud came while the HUD was hidden, or HideHud while it was shown");
				Assert.Equal(40 * Second, duration);
				Assert.Equal(paused, stillPaused);
				Assert.InRange(forward - paused, 30 * Second, 31 * Second);
				Assert.InRange(forward - back, 6 * Second, 7 * Second);
				Assert.True(endShown);
				Assert.Equal(1, exits);
				Assert.True(removed, "the video control left the form");
			}
		}

		[Fact]
		public void VideoPlayerShowsItsErrorDialogForAFileItCannotPlay()
		{
			using (TestFiles files = new TestFiles())
			using (PhotoForm form = Form(files))
			{
				string broken = files.Write("broken.avi", "not a video");
				VideoPlayer player = new VideoPlayer();
				((SkinFrame)form.MainFrame).Screen.Add(player);
				player.Focus();
				int exits = 0;
				player.Exit += delegate { exits++; };

				Assert.Equal(VideoPlayer.GraphBuildStatus.InvalidMedia, player.OpenFile(Path.Combine(files.Dir, "missing.avi")));
				Assert.Equal(VideoPlayer.GraphBuildStatus.InvalidMedia, player.OpenFile(broken));
				Assert.True(player.ErrorDialog.Visible);
				Assert.Equal("Unable to play the selected file", player.ErrorDialog.Message);
				Assert.Null(Panel(form));
				Key(form, Keys.Escape);
				Assert.Equal(1, exits);
			}
		}

		[Fact]
		public void DvdPlayerPlaysAVideoTsFolderAndStepsThroughItsChapters()
		{
			using (TestFiles files = new TestFiles())
			using (PhotoForm form = Form(files))
			{
				Directory.CreateDirectory(Path.Combine(files.Dir, "VIDEO_TS"));
				foreach (string name in new string[] { "VTS_01_0.IFO", "VTS_01_1.VOB", "VTS_01_2.VOB" })
					files.Write("VIDEO_TS/" + name, "");
				// the decoders the user chose in the DVD settings
				SingletonConfig.Instance.Initialize(Path.Combine(files.Dir, "Settings.xml"), Path.Combine(files.Dir, "Configuration.xml"));
				SingletonConfig.Instance.SetProperty("DVDVideoDecoder", "{9bc1b781-85e3-11d2-98d0-0080c84e9c39}");
				SingletonConfig.Instance.SetProperty("DVDAudioDecoder", "{9bc1b780-85e3-11d2-98d0-0080c84e9c39}");
				// created and hosted as DVDScreen does, behind its licence gate
				DVDPlayer player = new DVDPlayer();
				((SkinFrame)form.MainFrame).Screen.Add(player);
				player.Bounds = new Rectangle(0, 0, 640, 480);
				player.Focus();
				int exits = 0;
				player.Exit += delegate { exits++; player.CloseFile(); };
				VideoPlayer.GraphBuildStatus status = VideoPlayer.GraphBuildStatus.UnknownFailure;
				long first = 0, duration = 0, second = 0, backToFirst = 0;

				int left = Run(form, 20,
					When(() => true, () => { status = player.OpenFile(files.Dir); }),
					When(() => player.Hud.Title.Text == "DVD Title: 1 Ch: 1/2" && player.Position >= Second,
						() => { first = player.Position; duration = player.Duration; Key(form, Keys.OemCloseBrackets); }),
					When(() => player.Hud.Title.Text == "DVD Title: 1 Ch: 2/2", () => { second = player.Position; Key(form, Keys.OemOpenBrackets); }),
					When(() => player.Hud.Title.Text == "DVD Title: 1 Ch: 1/2", () => { backToFirst = player.Position; Key(form, Keys.Escape); }));
				SingletonConfig.Instance.Initialize(null, null);

				Assert.Equal(VideoPlayer.GraphBuildStatus.OK, status);
				Assert.Equal(0, left);
				Assert.InRange(first, Second, 10 * Second);
				Assert.Equal(600 * Second, duration);
				Assert.InRange(second, 300 * Second, 302 * Second);
				Assert.InRange(backToFirst, 0, 2 * Second);
				Assert.Equal(1, exits);
				Assert.False(player.Open);
			}
		}

		[Fact]
		public void SlideShowAdvancesEveryTimeoutStepsWithKeysAndExits()
		{
			using (TestFiles files = new TestFiles())
			using (PhotoForm form = Form(files))
			{
				string[] photos = new string[3];
				Color[] colors = { Color.Red, Color.Green, Color.Blue };
				for (int i = 0; i < photos.Length; i++)
				{
					photos[i] = Path.Combine(files.Dir, "photo" + i + ".png");
					using (Bitmap bitmap = new Bitmap(64, 48))
					{
						using (Graphics g = Graphics.FromImage(bitmap))
							g.Clear(colors[i]);
						bitmap.Save(photos[i], ImageFormat.Png);
					}
				}
				SlideShowScreen screen = new SlideShowScreen();
				form.MainFrame.Add(screen);
				screen.Bounds = new Rectangle(0, 0, 640, 480);
				SlideShow show = null;
				foreach (Window child in screen)
					show = child as SlideShow ?? show;
				int exits = 0;
				screen.Exit += delegate { exits++; screen.Deactivate(); };
				DateTime started = DateTime.MaxValue;
				double advancedAfter = 0;

				int left = Run(form, 15,
					// PhotoScreen: ShowScreen("PhotoSlideShow", { files, selected, play }), shown as BMMainFrame shows a screen
					When(() => true, () => { screen.ScreenArgs = new object[] { photos, 0, true }; screen.Activate(); screen.Focus(); started = DateTime.Now; }),
					When(() => show.Selection == 1, () => { advancedAfter = (DateTime.Now - started).TotalSeconds; Key(form, Keys.Right); }),
					When(() => show.Selection == 2, () => Key(form, Keys.Left)),
					When(() => show.Selection == 1, () => Key(form, Keys.Escape)));

				Assert.Equal(0, left);
				Assert.InRange(advancedAfter, 4.5, 7);
				Assert.Equal(1, exits);
				Assert.False(show.Visible);
			}
		}
	}
}
