using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RalnoVia.BeyondMedia;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Xunit;

namespace BeyondMedia.Tests
{
	/// <summary>Beyond Media started in this process the way its Main does, with the data shipped beside it.</summary>
	public class BeyondMediaTests
	{
		internal delegate void Step(BMMainForm form, BMMainFrame frame);

		internal static object Call(Type type, string method)
		{
			return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		}

		internal static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		internal static void Key(Form form, Keys key)
		{
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(key) });
		}

		/// <summary>The switches as a second start hands them on.</summary>
		internal static void HandleCommandLine(BMMainForm form, string args)
		{
			form.GetType().GetMethod("HandleCommandLineArgs", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(string) }, null)
				.Invoke(form, new object[] { args });
		}

		internal static string Selected(BaseList list)
		{
			return ((IMenuItemInfo)list.Items[list.SelectedIndex]).DisplayText;
		}

		/// <summary>Runs the program's form; each step runs 0.8 s after the previous one, the frame moving and drawing in between.</summary>
		internal static void RunBeyondMedia(params Step[] steps)
		{
			Call(typeof(BMMainForm), "InitializeGUIObjects");
			try
			{
				using (BMMainForm form = new BMMainForm())
				{
					Assert.True(form.CreateGraphicsEnvironment());
					BMMainFrame shown = (BMMainFrame)form.MainFrame;	// the device's end sets form.MainFrame to null without disposing it
					Queue pending = new Queue(steps);
					Exception failure = null;
					Timer timer = new Timer();
					timer.Interval = 800;
					timer.Tick += delegate
					{
						try
						{
							if (pending.Count > 0)
								((Step)pending.Dequeue())(form, (BMMainFrame)form.MainFrame);
							else
								form.Dispose();				// steps done and still open: end the loop
						}
						catch (Exception e)
						{
							failure = e;
							form.Dispose();
						}
						if (form.IsDisposed || failure != null)
							timer.Stop();
					};
					timer.Start();
					form.Run();
					shown.Dispose();		// a form disposed without closing leaves its frame on the commands
					timer.Stop();
					timer.Dispose();
					if (failure != null)
						throw new Exception("A step failed", failure);
				}
			}
			finally
			{
				Call(typeof(BMMainForm), "FinalizeGUIObjects");
			}
		}

		[Fact]
		public void TheLicenceGateRefusesKeysAndNotNowExits()
		{
			bool closed = false;
			UpdateScreen gate = null;
			RunBeyondMedia(
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal("UpdateScreen", Field(frame, "_currentScreenID"));
					gate = (UpdateScreen)Field(frame, "_currentScreen");
					gate.OptionList.SelectedIndex = 2;		// Paste my product key, from an empty clipboard: the no-move sound
					Key(form, Keys.Return);
					Assert.False(gate.ProductKeyEntry.Visible);
					gate.OptionList.SelectedIndex = 3;		// Enter my product key
					Key(form, Keys.Return);
					Assert.True(gate.ProductKeyEntry.Visible);
					int volume = SingletonSoundCache.Instance.Volume;
					bool muted = SingletonSoundCache.Instance.MuteSoundEffects;
					Key(form, Keys.Q);						// typed into the entry, not the frame's hot keys (mute effects, volume down)
					Key(form, Keys.OemMinus);
					Assert.Equal(muted, SingletonSoundCache.Instance.MuteSoundEffects);
					Assert.Equal(volume, SingletonSoundCache.Instance.Volume);
					gate.ProductKeyEntry.Text = "ABCDE-FGHIJ";
					Key(form, Keys.Return);					// the entry's Done key
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.False(gate.ProductKeyEntry.Visible);
					Assert.Equal("UpdateScreen", Field(frame, "_currentScreenID"));
					form.Closed += delegate { closed = true; };
					gate.OptionList.SelectedIndex = 4;		// Not now
					Key(form, Keys.Return);
				});
			Assert.True(closed, "Not now closes Beyond Media");
		}

		[Fact]
		public void AKeyHidesTheScreenSaverAndRestartsItsIdleTime()
		{
			string settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "BeyondMediaSettings.xml"), saved = File.ReadAllText(settings);
			ScreenSaver saver = null;
			try
			{
				RunBeyondMedia(
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.MainMenu));
						saver = (ScreenSaver)Field(frame, "_screenSaver");		// MainFrame.xml's
						SingletonConfig.Instance.SetProperty("ScreenSaverMs", "1");
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.True(saver.Visible);
						SingletonConfig.Instance.SetProperty("ScreenSaverMs", "2000");
						Key(form, Keys.ShiftKey);
					},
					delegate(BMMainForm form, BMMainFrame frame) { Assert.False(saver.Visible); });		// faded out, idle for less than 2 s
			}
			finally
			{
				File.WriteAllText(settings, saved);
				SingletonConfig.Instance.AddProperties(settings);
			}
		}

		[Fact]
		public void LeftForMusicTheGateComesBackWithin5SecondsAndTakesKeys()
		{
			UpdateScreen gate = null;
			Step wait = delegate { };
			RunBeyondMedia(
				delegate(BMMainForm form, BMMainFrame frame)
				{
					typeof(BMMainForm).GetMethod("StartRegistrationStatusPolling", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
					gate = (UpdateScreen)Field(frame, "_currentScreen");
					Key(form, Keys.F4);						// jump to Music
				},
				delegate(BMMainForm form, BMMainFrame frame) { Assert.Equal("Music", Field(frame, "_currentScreenID")); },
				wait, wait, wait, wait, wait, wait, wait,
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal("UpdateScreen", Field(frame, "_currentScreenID"));
					int selected = gate.OptionList.SelectedIndex;
					Key(form, Keys.Up);						// not to the music screen's hidden question
					Assert.Equal(selected - 1, gate.OptionList.SelectedIndex);
				});
		}

		[Fact]
		public void BehindTheGateTheMainMenuNavigatesGoesBackAndExits()
		{
			CenteredMenu menu = null;
			bool closed = false;
			RunBeyondMedia(
				delegate(BMMainForm form, BMMainFrame frame) { Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.MainMenu)); },
				delegate(BMMainForm form, BMMainFrame frame)
				{
					menu = ((MainMenuScreen)Field(frame, "_currentScreen")).MainMenu;
					Assert.Equal(11, menu.Items.Count);		// with the Weather plug-in's item before Exit
					Assert.Equal("Music", Selected(menu));
					for (int i = 0; i < 6; i++)
						Key(form, Keys.Down);
					Assert.Equal("Running programs", Selected(menu));
					Key(form, Keys.Return);
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal("RunningApplications", Field(frame, "_currentScreenID"));
					Key(form, Keys.Escape);					// Navigation.Back
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal("MainMenu", Field(frame, "_currentScreenID"));
					for (int i = 0; i < 4; i++)
						Key(form, Keys.Down);
					Assert.Equal("Exit", Selected(menu));
					Key(form, Keys.Return);					// asks first: ConfirmOnExit
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.True(frame.ExitConfirmation.Visible);
					Assert.True(frame.ExitConfirmation.MessageBox.Bounds.Height > 0, "the question is laid out with a height");
					Assert.Equal(3, frame.ExitConfirmation.VisibleItems);		// its three choices fit the box
					Key(form, Keys.Up);						// from No
					Key(form, Keys.Up);
					Key(form, Keys.Return);					// Yes
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal("ShutDownUpdateScreen", Field(frame, "_currentScreenID"));		// the licence pitch, then out
					form.Closed += delegate { closed = true; };
					((UpdateScreen)Field(frame, "_currentScreen")).OptionList.SelectedIndex = 4;	// Not now
					Key(form, Keys.Return);
				});
			Assert.True(closed, "Yes closes Beyond Media after its pitch");
		}

		[Fact]
		public void CommandLineSwitchesAreHandledAndANewerBuildIsOffered()
		{
			string versions = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VersionInfo.xml");
			string shipped = File.ReadAllText(versions);
			File.WriteAllText(versions, shipped.Replace("1.0.0.100", "1.0.0.101"));
			int reloads = 0;
			RalnoVia.Menus.SingletonMenuManager.Instance.AddReloadHandler("MainMenu", delegate { reloads++; });
			try
			{
				RunBeyondMedia(
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.True(((MenuBox)Field(frame, "_updateBox")).Visible, "There is a new version...");
						HandleCommandLine(form, "-mode fs -startscreen music -reloadmenu MainMenu -registerkey ABCDE-FGHIJ");
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.False(form.Windowed);
						Assert.Equal("Music", Field(frame, "_currentScreenID"));	// the refused key did not go home
						Assert.Equal(1, reloads);
						Assert.Equal(RalnoVia.Registration.RegistrationStatus.NotRegistered, SingletonFeatureManager.Instance.Status);
					});
			}
			finally
			{
				File.WriteAllText(versions, shipped);
			}
		}

		[Fact]
		public void ASizeGivenForTheWindowIsKeptWhenLeavingFullScreen()
		{
			RunBeyondMedia(
				delegate(BMMainForm form, BMMainFrame frame)
				{
					HandleCommandLine(form, "-mode fs");
					HandleCommandLine(form, "-mode windowed -width 800 -height 600");
				},
				delegate(BMMainForm form, BMMainFrame frame) { Assert.Equal("800x600", form.Width + "x" + form.Height); });
		}
	}
}
