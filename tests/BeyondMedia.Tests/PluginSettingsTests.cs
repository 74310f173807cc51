using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using RalnoVia.BeyondMedia;
using RalnoVia.Menus;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using SSCOMTapiLib;
using Xunit;
using static BeyondMedia.Tests.BeyondMediaTests;
using FireflyConfig = RalnoVia.Firefly.Settings.Config;
using Menu = RalnoVia.Menus.Menu;

namespace BeyondMedia.Tests
{
	/// <summary>The Firefly settings and Caller ID plug-ins as Beyond Media loads them from its Plugins folder, behind the licence gate.</summary>
	public class PluginSettingsTests
	{
		const string FireflyKey = @"Software\RalnoVia Media\Firefly";
		static readonly string Profiles = RalnoVia.Apps.Firefly.FireflyProfilesDirectory;

		static ScreenBase Screen(string id)
		{
			foreach (ScreenBase s in SingletonPluginRepository.Instance.GetScreens())
				if (s.ID == id)
					return s;
			return null;
		}

		static string SelectedText(BaseList list)
		{
			return ((TextListItem)list.Items[list.SelectedIndex]).Text;
		}

		/// <summary>Labels of the plug-ins' settings menu items the menu manager shows (as a settings menu listing PluginSettingsMenuItems)</summary>
		static ArrayList SettingsMenu()
		{
			Menu menu = new Menu();
			menu.DynamicItems = new PluginSettingsMenuItems();
			TextList list = new TextList();
			SingletonMenuManager.Instance.LoadMenu(menu, list);
			ArrayList labels = new ArrayList();
			foreach (TextListItem item in list.Items)
				labels.Add(item.Text);
			return labels;
		}

		static void Wait(Func<bool> done)
		{
			for (int i = 0; i < 100 && !done(); i++)
				System.Threading.Thread.Sleep(50);
			Assert.True(done());
		}

		[Fact]
		public void FireflySettingsItemShowsOnlyWhenFireflyIsInstalled()
		{
			Registry.LocalMachine.DeleteSubKeyTree(FireflyKey, false);
			try
			{
				RunBeyondMedia(delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal(new object[] { "Weather", "Caller ID" }, SettingsMenu().ToArray());
					Registry.LocalMachine.CreateSubKey(FireflyKey).Close();
					Assert.Equal(new object[] { "Weather", "Firefly", "Caller ID" }, SettingsMenu().ToArray());
				});
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(FireflyKey, false);
			}
		}

		[Fact]
		public void FireflySettingsChangesOsdRemoteChannelAndAButtonAndSavesThemForFirefly()
		{
			FireflyConfig config = FireflyConfig.Instance;
			// a program shortcut and a mapping of the Global profile
			string notes = Path.Combine(RalnoVia.Firefly.Util.Helpers.hApp.ShortcutsDirectory, "Notes.url");
			File.WriteAllText(notes, "[InternetShortcut]\nURL=file:///notes\n");
			FireflyTests.Write(Path.Combine(Profiles, "Global.xml"), "<Profile Name=\"Global\"><Actions Button=\"Video\" Description=\"Beyond Video\">"
				+ "<LaunchAction ActivationState=\"Down\" Program=\"C:\\Beyond Media\\QuataVio.exe\" Arguments=\"-startscreen video\"/></Actions>"
				+ "<Actions Button=\"Mute\" Description=\"Mute\" ShowOSD=\"False\"><SleepAction Sleep=\"1\"/></Actions></Profile>");
			Wait(() => Array.Exists(config.Programs, p => p.Name == "Notes.url"));
			Registry.LocalMachine.CreateSubKey(FireflyKey).Close();
			OptionList settings = null;
			try
			{
				RunBeyondMedia(
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.MainMenu));
						Array.Find(SingletonPluginRepository.Instance.GetSettingsMenuItems(), i => i.Id == "FireflySettings").Action.Execute();	// Settings > Firefly
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal("FireflySettings", Field(frame, "_currentScreenID"));
						InputBindings bindings = SingletonInputManager.Instance.InputBindings;		// the plug-in's context beside Beyond Media's
						Assert.True(bindings.ContainsKey("") && bindings.ContainsKey("FireflySettings.Instructions"));
						settings = (OptionList)Screen("FireflySettings").GetType().GetProperty("Settings").GetValue(Screen("FireflySettings"), null);
						Assert.Equal("On Screen Display", SelectedText(settings));
						Key(form, Keys.Right);						// off
						Assert.False(config.DisplayOSD);
						Key(form, Keys.Down);
						Key(form, Keys.Right);						// Remote Channel: 1
						Key(form, Keys.Down);						// leaving the item asks first
						MenuBox confirm = (MenuBox)Screen("FireflySettings").GetType().GetProperty("ConfirmMenu").GetValue(Screen("FireflySettings"), null);
						Assert.True(confirm.Visible);
						Assert.Equal("Are you sure you want to change your remote channel from 'all channels' to '1' ?", confirm.Message);
						Key(form, Keys.Return);						// Yes
						Assert.Equal(1u, config.Channel);
						Assert.Equal("FireflySettings.Instructions", SingletonInputManager.Instance.CurrentContext);
						Key(form, Keys.Return);						// OK on the pairing instructions (the plug-in's InputBindings.xml)
						Assert.True(settings.Visible);
						Assert.Equal("FireflySettings", SingletonInputManager.Instance.CurrentContext);
						Assert.Equal("Startup With Windows", SelectedText(settings));
						Key(form, Keys.Left);						// on
						Assert.True(config.StartupWithWindows);
						while (SelectedText(settings) != "Video Button" && settings.SelectedIndex < settings.Items.Count - 1)
							Key(form, Keys.Down);
						OptionListItem video = (OptionListItem)settings.Items[settings.SelectedIndex];
						Assert.Equal("Beyond Video", video.Selector.SelectedName);
						Key(form, Keys.Right);						// the Notes program
						Assert.Equal("Notes", video.Selector.SelectedName);
						Key(form, Keys.Escape);
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal("MainMenu", Field(frame, "_currentScreenID"));
					});
				XmlDocument firefly = RalnoVia.Util.Helpers.Xml.WaitForFile(Path.Combine(RalnoVia.Apps.Firefly.FireflyDocumentsDirectory, "Firefly.xml"));
				Assert.Equal("1", firefly.SelectSingleNode("/Settings/Channel/@Current").Value);
				Assert.Equal("False", firefly.SelectSingleNode("/Settings/OSD/@Display").Value);
				Assert.Equal(config.Skins[config.CurrentSkin].Name, firefly.SelectSingleNode("/Settings/Skin/@Current").Value);
				XmlDocument global = RalnoVia.Util.Helpers.Xml.WaitForFile(Path.Combine(Profiles, "Global.xml"));
				XmlElement actions = (XmlElement)global.SelectSingleNode("/Profile/Actions[@Button='Video']");
				Assert.Equal("Notes", actions.GetAttribute("Description"));
				Assert.Equal(notes, ((XmlElement)actions.SelectSingleNode("LaunchAction")).GetAttribute("Program"));
				Assert.Equal("False", ((XmlElement)global.SelectSingleNode("/Profile/Actions[@Button='Mute']")).GetAttribute("ShowOSD"));	// its OSD stays off
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(FireflyKey, false);
				config.DisplayOSD = true;
				config.Channel = 0;
				config.StartupWithWindows = false;
				FireflyTests.Write(Path.Combine(Profiles, "Global.xml"), "<Profile Name=\"Global\"/>");
				File.Delete(notes);
			}
		}

		/// <summary>The Caller ID overlay Beyond Media loaded</summary>
		static Window CallerID()
		{
			return Array.Find(SingletonPluginRepository.Instance.GetOverlays(), w => w.GetType().Name == "CallerID");
		}

		static string CallerText()
		{
			return ((TextWindow)CallerID().GetType().GetProperty("MessageText").GetValue(CallerID(), null)).Text;
		}

		/// <summary>What the modems' TAPI lines report (the stand-in reads TapiLines.xml beside the program)</summary>
		static void Lines(string modemA, string modemB)
		{
			File.WriteAllText(SSCallerIDClass.LinesFile, "<Lines><Line Device=\"Modem A\" Name=\"Line 1\" " + modemA + "/><Line Device=\"Modem B\" Name=\"Line 2\" " + modemB + "/></Lines>");
		}

		/// <summary>Steps giving the overlay's one-second poll 3 s to see the line, then the check</summary>
		static Step[] Polled(Step then)
		{
			Step[] steps = new Step[5];
			for (int i = 0; i < 4; i++)
				steps[i] = delegate { };
			steps[4] = then;
			return steps;
		}

		[Fact]
		public void CallerIdShowsWhoIsCallingOnTheChosenModemAndNothingWithNoModem()
		{
			Lines("", "");
			OptionListItem modem = null;
			ArrayList steps = new ArrayList();
			steps.Add((Step)delegate(BMMainForm form, BMMainFrame frame)
			{
				Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.MainMenu));
				Assert.False(CallerID().Visible);
				new ShowScreen("Settings").Execute();
			});
			steps.Add((Step)delegate(BMMainForm form, BMMainFrame frame)
			{
				TextList menu = ((SettingsMainMenuScreen)Field(frame, "_currentScreen")).MainMenu;
				while (SelectedText(menu) != "Caller ID" && menu.SelectedIndex < menu.Items.Count - 1)
					Key(form, Keys.Down);
				Key(form, Keys.Return);							// the plug-in's settings item opens its option list
				OptionList list = Array.Find(SingletonPluginRepository.Instance.GetSettingsOptionLists(), l => l.ID == "CallerID");
				Assert.True(list.Visible);
				modem = (OptionListItem)list.Items[0];
				Assert.Equal("Modem", modem.Text);
				Assert.Equal(3, modem.Selector.Count);
				Assert.Equal("No modem", modem.Selector.SelectedName);
				Key(form, Keys.Right);
				Key(form, Keys.Right);
				Assert.Equal("Modem B - Line 2", modem.Selector.SelectedName);
				// what the settings screen does when the list is left (its back keys come with its skin)
				Field(frame, "_currentScreen").GetType().GetMethod("SyncSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field(frame, "_currentScreen"), null);
				string stored;
				SingletonConfig.Instance.GetPropertyAsString("Modem", out stored);
				Assert.Equal("1", stored);
				Lines("Rings=\"2\" CallerName=\"SOMEONE ELSE\" CallerNumber=\"5550000\"", "Rings=\"1\" CallerName=\"JOHN SMITH     \" CallerNumber=\"5551234567\"");
			});
			steps.AddRange(Polled(delegate(BMMainForm form, BMMainFrame frame)
			{
				Assert.True(CallerID().Visible);
				Assert.Equal("JOHN SMITH is calling from 555-123-4567.", CallerText());
				Assert.True(File.Exists(((Window)CallerID().GetType().GetProperty("Phone").GetValue(CallerID(), null)).Background));
				Lines("", "");								// the ringing stops
			}));
			steps.AddRange(Polled(delegate(BMMainForm form, BMMainFrame frame)
			{
				Assert.False(CallerID().Visible);
				modem.Selector.SelectedIndex = 0;					// No modem
				Field(frame, "_currentScreen").GetType().GetMethod("SyncSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field(frame, "_currentScreen"), null);
				Lines("", "Rings=\"3\" CallerName=\"JOHN SMITH\" CallerNumber=\"5551234567\"");
			}));
			steps.AddRange(Polled(delegate(BMMainForm form, BMMainFrame frame)
			{
				Assert.False(CallerID().Visible);
				Assert.Equal("The phone is not ringing.", CallerText());
			}));
			try
			{
				RunBeyondMedia((Step[])steps.ToArray(typeof(Step)));
			}
			finally
			{
				File.Delete(SSCallerIDClass.LinesFile);
				SingletonConfig.Instance.Remove("Modem");
				SingletonConfig.Instance.Save();
			}
		}
	}
}
