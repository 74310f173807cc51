using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using RalnoVia.Firefly.Core;
using RalnoVia.Firefly.Remote;
using RalnoVia.Firefly.Settings;
using RalnoVia.Util;
using X10Lib;
using Xunit;
using FireflyProgram = RalnoVia.Firefly.UI.Program;

namespace BeyondMedia.Tests
{
	/// <summary>
	/// The Firefly jobs: Firefly started as Program.Start does on its own UI thread, profiles in the Firefly profiles
	/// folder (under HOME, a scratch folder in test.sh), presses from the X10 receiver stand-in or FakeButtonPress.
	/// </summary>
	public class FireflyTests : IClassFixture<FireflyTests.RunningFirefly>
	{
		static readonly string Profiles = RalnoVia.Apps.Firefly.FireflyProfilesDirectory;
		static Form Host;
		static bool ended;

		/// <summary>
		/// Firefly's UI thread, for these tests alone: Mono's X11 driver and the drawing library share one X connection, and
		/// with a second thread pumping it a later test's drawing waited for ever (in GdipDeleteGraphics) or its expose threw
		/// </summary>
		public class RunningFirefly : IDisposable
		{
			public RunningFirefly()
			{
				Host = StartFirefly();
			}

			public void Dispose()
			{
				Ui(delegate { ended = true; Application.ExitThread(); });
			}
		}

		static Form StartFirefly()
		{
			// a skin and sound theme of the user's beside the default ones
			Write(Path.Combine(RalnoVia.Firefly.Util.Helpers.hApp.SkinsDirectory, "Green.xml"), "<FireflySkin/>");
			Write(Path.Combine(RalnoVia.Firefly.Util.Helpers.hApp.SoundsDirectory, "One.xml"), "<FireflySounds/>");
			Form host = null;
			ManualResetEvent ready = new ManualResetEvent(false);
			Thread ui = new Thread(delegate()
			{
				host = FireflyProgram.Start();
				ready.Set();
				while (!ended)
					try { Application.Run(); }
					catch (InvalidOperationException) {}	// Mono's X11 driver: this thread read an expose of a window whose area the test thread was clearing
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();
			ready.WaitOne();
			return host;
		}

		/// <summary>A window of another program: records Beyond Media's Firefly message (0x8FFB), types into a text box</summary>
		class Target : Form
		{
			public readonly ArrayList Posted = new ArrayList();
			public readonly TextBox Box = new TextBox();

			protected override void WndProc(ref System.Windows.Forms.Message m)
			{
				if (m.Msg == 0x8FFB)
					Posted.Add(m.WParam + "/" + m.LParam);
				base.WndProc(ref m);
			}
		}

		static void Ui(MethodInvoker m)
		{
			Host.Invoke(m);
		}

		static Target Foreground(string title)
		{
			Target t = null;
			Ui(delegate {
				t = new Target { Text = title };
				t.Controls.Add(t.Box);
				t.Show();
				t.Activate();
				t.Box.Focus();
			});
			return t;
		}

		static void Close(Form f)
		{
			Ui(delegate { f.Close(); });
		}

		/// <summary>Writes the file, waiting while Firefly still reads it after an earlier change</summary>
		internal static void Write(string path, string text)
		{
			for (int tries = 0; ; tries++)
				try { File.WriteAllText(path, text); return; }
				catch (IOException) when (tries < 20) { Thread.Sleep(100); }
		}

		static void Profile(string name, string xml)
		{
			int told = 0;
			DateTime last = DateTime.MinValue;
			FireflyMain.ProfileChangedHandler h = delegate(ProfileBase pb, FileSystemEventArgs e) {
				if (e.Name == name)
					lock (Profiles) { told++; last = DateTime.Now; }
			};
			FireflyMain.Instance.ProfileChanged += h;
			try
			{
				Write(Path.Combine(Profiles, name), xml);
				for (int i = 0; i < 200; i++)
				{
					Thread.Sleep(50);
					lock (Profiles)
						if (told > 0 && (DateTime.Now - last).TotalMilliseconds > 300)
							return;
				}
				Assert.True(told > 0, name + " was not reloaded");
			}
			finally
			{
				FireflyMain.Instance.ProfileChanged -= h;
			}
		}

		/// <summary>Presses and releases the button; returns what ButtonPressed told for the press</summary>
		static string Press(FireflyButton button)
		{
			return Pressed(delegate { FireflyMain.Instance.FakeButtonPress(button); });
		}

		static string Pressed(MethodInvoker press)
		{
			string told = null;
			FireflyMain.ButtonPressedHandler h = delegate(FireflyButton b, FireflyButtonState s, bool osd, string desc, bool done) {
				if (s == FireflyButtonState.Down)
					told = b + (done ? " performed " : " not performed ") + desc;
			};
			FireflyMain.Instance.ButtonPressed += h;
			try
			{
				press();
				Ui(delegate { });		// the press, queued to the UI thread, is done
				Ui(delegate { });		// and what its actions posted there
			}
			finally
			{
				FireflyMain.Instance.ButtonPressed -= h;
			}
			return told;
		}

		const string NoGlobal = "<Profile Name=\"Global\"/>";

		[Fact]
		public void ReceiverPressPostsBeyondMediasMessageToTheForegroundWindowsProfile()
		{
			Profile("Global.xml", NoGlobal);
			Profile("BeyondMedia-Test.xml", "<Profile Name=\"Beyond Media\" WindowText=\"Beyond Media Test\" ShowOSD=\"True\">"
				+ "<Actions Button=\"Play\" Description=\"Play\"><PostMessageAction Message=\"36859\" wparam=\"2\" lparam=\"9\"/></Actions></Profile>");
			Target bm = Foreground("Beyond Media Test");
			Target other = Foreground("Some Other Window");
			try
			{
				Assert.Equal("Play not performed ", Pressed(delegate { X10WrapperClass.Receive("PLAY", 6, 1, 1); X10WrapperClass.Receive("PLAY", 6, 1, 2); }));
				Assert.Empty(bm.Posted);

				Ui(delegate { bm.Activate(); bm.Box.Focus(); });
				Assert.Equal("Play performed Beyond Media: Play", Pressed(delegate { X10WrapperClass.Receive("PLAY", 6, 1, 1); X10WrapperClass.Receive("PLAY", 6, 1, 2); }));
				Assert.Equal(new object[] { "2/9" }, bm.Posted.ToArray());
				Assert.Empty(other.Posted);
			}
			finally
			{
				Close(bm);
				Close(other);
				File.Delete(Path.Combine(Profiles, "BeyondMedia-Test.xml"));
			}
		}

		[Fact]
		public void GlobalProfileLaunchesAProgramWhenTheWindowHasNone()
		{
			using (TestFiles files = new TestFiles())
			{
				string script = files.Write("launched.sh", "#!/bin/sh\necho \"$1\" > \"$(dirname \"$0\")/out.txt\"\n");
				Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
				Profile("Global.xml", "<Profile Name=\"Global\"><Actions Button=\"Video\" Description=\"Beyond Video\">"
					+ "<LaunchAction ActivationState=\"Down\" Program=\"" + script + "\" Arguments=\"video\"/></Actions></Profile>");
				Target t = Foreground("No Profile Window");
				try
				{
					Assert.Equal("Video performed Global: Beyond Video", Press(FireflyButton.Video));
					string output = Path.Combine(files.Dir, "out.txt");
					for (int i = 0; i < 100 && !File.Exists(output); i++)
						Thread.Sleep(50);
					Assert.Equal("video\n", File.ReadAllText(output));
				}
				finally
				{
					Close(t);
				}
			}
		}

		[Fact]
		public void KeyActionTypesIntoTheFocusedWindow()
		{
			Profile("Global.xml", "<Profile Name=\"Global\"><Actions Button=\"Green\"><KeyAction Keys=\"+hi{ENTER}\"/></Actions></Profile>");
			Target t = Foreground("Typing Window");
			try
			{
				Assert.Equal("Green performed ", Press(FireflyButton.Green));
				Assert.Equal("Hi", t.Box.Text.TrimEnd('\r', '\n'));
			}
			finally
			{
				Close(t);
			}
		}

		[Fact]
		public void MasterVolumeActionMutesAndTurnsUp()
		{
			Profile("Global.xml", "<Profile Name=\"Global\"><Actions Button=\"Mute\"><MasterVolumeAction Direction=\"Mute\"/></Actions>"
				+ "<Actions Button=\"VolumeUp\"><MasterVolumeAction Direction=\"Up\"/></Actions></Profile>");
			bool before = RalnoVia.Util.Helpers.Sound.GetMute();
			Press(FireflyButton.Mute);
			Assert.Equal(!before, RalnoVia.Util.Helpers.Sound.GetMute());
			Press(FireflyButton.Mute);
			Assert.Equal(before, RalnoVia.Util.Helpers.Sound.GetMute());
			Press(FireflyButton.Mute);
			Press(FireflyButton.VolumeUp);
			Assert.False(RalnoVia.Util.Helpers.Sound.GetMute());
		}

		[Fact]
		public void SleepActionWaitsBetweenActions()
		{
			Profile("Global.xml", "<Profile Name=\"Global\"><Actions Button=\"Red\"><SleepAction Sleep=\"400\"/></Actions></Profile>");
			Stopwatch watch = Stopwatch.StartNew();
			Assert.Equal("Red performed ", Press(FireflyButton.Red));
			Assert.True(watch.ElapsedMilliseconds >= 400);
		}

		[Fact]
		public void ToggleActionsSwitchMouseModeHelpAndFirefly()
		{
			Profile("Global.xml", "<Profile Name=\"Global\"><Actions Button=\"Firefly\" Description=\"Show Firefly\"><ToggleFireflyAction/></Actions>"
				+ "<Actions Button=\"Menu\"><ToggleMouseModeAction/></Actions></Profile>");
			Profile("Mouse.xml", "<Profile Name=\"Mouse\"><Actions Button=\"Menu\"><ToggleMouseModeAction/></Actions>"
				+ "<Actions Button=\"Play\" Description=\"Click\"><MouseAction Type=\"ClickLeft\"/></Actions></Profile>");
			Profile("Default.xml", "<Profile Name=\"Default\"><Actions Button=\"Option\" Description=\"Help\"><ToggleHelpAction/></Actions></Profile>");
			Target t = Foreground("Toggle Window");
			try
			{
				Press(FireflyButton.Menu);
				Assert.Equal(Mode.MOUSE, FireflyMain.Instance.Mode);
				Assert.Equal("Play performed Mouse: Click", Press(FireflyButton.Play));
				Press(FireflyButton.Menu);
				Assert.Equal(Mode.NORMAL, FireflyMain.Instance.Mode);

				Press(FireflyButton.Option);
				string help = null;
				Ui(delegate { help = Host.Controls[0].Text; });
				Assert.Equal("Default\nOption: Help\n", help);

				Ui(delegate { Host.Hide(); });
				Press(FireflyButton.Firefly);
				bool shown = false;
				Ui(delegate { shown = Host.Visible; Host.Activate(); Host.Focus(); });
				Assert.True(shown);
				Press(FireflyButton.Firefly);
				Ui(delegate { shown = Host.Visible; });
				Assert.False(shown);
				Assert.Equal("Option performed Default: Help", Press(FireflyButton.Option));		// the hidden window is not the foreground one
			}
			finally
			{
				Ui(delegate { Host.Hide(); });
				Close(t);
				File.Delete(Path.Combine(Profiles, "Mouse.xml"));
				File.Delete(Path.Combine(Profiles, "Default.xml"));
				Ui(delegate { FireflyMain.Instance.LoadProfiles(); });
			}
		}

		[Fact]
		public void EditedProfileFileIsReloaded()
		{
			Profile("Global.xml", NoGlobal);
			string app = "<Profile Name=\"Edited\" WindowText=\"Edited Window\"><Actions Button=\"Stop\"><PostMessageAction Message=\"36859\" wparam=\"2\" lparam=\"{0}\"/></Actions></Profile>";
			Profile("Edited.xml", string.Format(app, 1));
			Target t = Foreground("Edited Window");
			try
			{
				Press(FireflyButton.Stop);
				Profile("Edited.xml", string.Format(app, 7));
				Press(FireflyButton.Stop);
				Assert.Equal(new object[] { "2/1", "2/7" }, t.Posted.ToArray());
			}
			finally
			{
				Close(t);
				File.Delete(Path.Combine(Profiles, "Edited.xml"));
			}
		}

		[Fact]
		public void ProfileWithoutIdentifierIsRejectedButDefaultProfilesNeedNone()
		{
			XmlDocument xd = new XmlDocument();
			xd.LoadXml("<Profile Name=\"Nothing\"><Actions Button=\"Play\"><SleepAction Sleep=\"1\"/></Actions></Profile>");
			ArgumentException e = Assert.Throws<ArgumentException>(delegate { new RalnoVia.Firefly.Core.Profile(xd); });
			Assert.Contains("identification", e.Message);
			Assert.Single(new DefaultProfile(xd).GetMap(FireflyButton.Play));
		}

		[Fact]
		public void ActionsFireOnTheStatesOfTheirActivation()
		{
			SleepAction a = new SleepAction(0);
			FireflyButtonState[] states = { FireflyButtonState.Down, FireflyButtonState.Repeat, FireflyButtonState.ButtonUp };
			string[] expected = { "Down:100", "Up:001", "RepeatRegion:010", "DownOnce:110", "UpOnce:101", "Any:111", "DownRepeat:011" };
			foreach (string row in expected)
			{
				a.ActivationState = (FireflyButtonActivation)Enum.Parse(typeof(FireflyButtonActivation), row.Split(':')[0]);
				string fired = "";
				foreach (FireflyButtonState s in states)
					fired += a.Execute(IntPtr.Zero, FireflyButton.Play, s) ? "1" : "0";
				Assert.Equal(row, a.ActivationState + ":" + fired);
			}
			Assert.Equal(FireflyButtonActivation.Down, new PostMessageAction().ActivationState);
		}

		[Fact]
		public void RemoteReportsKeyStatesOfItsChannelOnlyAndNoDongle()
		{
			NewX10Remote remote = new NewX10Remote();
			remote.Init();
			ArrayList got = new ArrayList();
			remote.ButtonPressed += delegate(FireflyButton b, FireflyButtonState s) { got.Add(b + " " + s); };
			remote.Channel = 3;
			X10WrapperClass.Receive("VOL_UP", 35, 3, 1);
			X10WrapperClass.Receive("VOL_UP", 35, 3, 3);
			X10WrapperClass.Receive("VOL_UP", 35, 5, 2);
			X10WrapperClass.Receive("VOL_UP", 35, 3, 2);
			X10WrapperClass.Receive("?", 200, 3, 1);
			Assert.Equal(new object[] { "VolumeUp Down", "VolumeUp Repeat", "VolumeUp ButtonUp" }, got.ToArray());
			Assert.False(remote.DonglePresent());
			Assert.Equal(FireflyButtonType.USER_DEFINED, remote.getButtonType(FireflyButton.Red));
			Assert.Contains(FireflyButton.Video, remote.getButtons(FireflyButtonType.PUSH));
		}

		[Fact]
		public void ProfileCollectionKeepsTheProfilesOfItsXml()
		{
			XmlDocument xd = new XmlDocument();
			xd.LoadXml("<ProfileCollection><Profile Name=\"A\" WindowText=\"Collected Window\"><Actions Button=\"Play\"><SleepAction Sleep=\"1\"/></Actions></Profile></ProfileCollection>");
			ProfileCollection pc = new ProfileCollection();
			pc.SetXmlElement(xd.DocumentElement);
			Target t = Foreground("Collected Window");
			try
			{
				ProfileBase current = null;
				Ui(delegate { current = pc.GetCurrent(t.Handle); });
				Assert.Equal("A", current.Name);
			}
			finally
			{
				Close(t);
			}
		}

		[Fact]
		public void SettingsMissingFromFireflyXmlKeepTheirDefaults()
		{
			string docs = RalnoVia.Apps.Firefly.FireflyDocumentsDirectory;
			Config config = Config.Instance;
			string skin = config.Skins[1].Name;
			Thread.Sleep(500);		// let reloads of files that earlier tests wrote settle
			config.DisplayOSD = true;
			config.ShowBrowseFiles = true;
			try
			{
				Write(Path.Combine(docs, "Firefly.xml"), "<Settings><Skin Current=\"" + skin + "\"/><Sound Current=\"None.xml\"/><RunTutorial Run=\"False\"/></Settings>");
				for (int i = 0; i < 200 && config.RunTutorial; i++)
					Thread.Sleep(50);
				Assert.False(config.RunTutorial);
				Assert.Equal(1, config.CurrentSkin);
				Assert.Equal("Beyond Media.xml", config.Sounds[config.CurrentSound].Name);
				Assert.True(config.DisplayOSD);
				Assert.True(config.ShowBrowseFiles);
			}
			finally
			{
				config.RunTutorial = true;
			}
		}
	}
}
