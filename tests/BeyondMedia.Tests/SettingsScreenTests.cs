using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using RalnoVia.BeyondMedia;
using RalnoVia.Configuration;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Xunit;
using Step = BeyondMedia.Tests.BeyondMediaTests.Step;

namespace BeyondMedia.Tests
{
	/// <summary>The settings screens, start menu, running programs, files and power, each opened behind the licence gate from its menu.</summary>
	public class SettingsScreenTests
	{
		static readonly string AppData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData");

		static object Field(object target, string name) { return BeyondMediaTests.Field(target, name); }
		static void Key(Form form, params Keys[] keys) { foreach (Keys k in keys) BeyondMediaTests.Key(form, k); }
		static string Selected(BaseList list) { return ((TextListItem)list.Items[list.SelectedIndex]).Text; }
		static object Screen(BMMainFrame frame) { return Field(frame, "_currentScreen"); }

		/// <summary>Runs Beyond Media from the settings hub (behind the gate); the shipped settings and menus are put back afterwards.</summary>
		static void RunFromSettings(params Step[] steps)
		{
			string settings = Path.Combine(AppData, "BeyondMediaSettings.xml"), menus = Path.Combine(AppData, "Menus.xml");
			string savedSettings = File.ReadAllText(settings), savedMenus = File.ReadAllText(menus);
			ArrayList all = new ArrayList();
			all.Add((Step)delegate(BMMainForm form, BMMainFrame frame) { Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.Settings)); });
			all.AddRange(steps);
			try
			{
				BeyondMediaTests.RunBeyondMedia((Step[])all.ToArray(typeof(Step)));
			}
			finally
			{
				File.WriteAllText(settings, savedSettings);
				File.WriteAllText(menus, savedMenus);
				SingletonConfig.Instance.AddProperties(settings);		// the shipped values back in memory too: later saves keep them
			}
		}

		/// <summary>Moves the settings menu to the item with this label and opens it.</summary>
		static void Open(Form form, BMMainFrame frame, string label)
		{
			TextList menu = ((SettingsMainMenuScreen)Screen(frame)).MainMenu;
			for (int i = 0; i < menu.Items.Count && Selected(menu) != label; i++)
				Key(form, Keys.Down);
			Assert.Equal(label, Selected(menu));
			Key(form, Keys.Return);
		}

		[Fact]
		public void SettingsHubChangesAnOptionSavesItAndRefusesASearchWithoutMusicFolders()
		{
			SettingsMainMenuScreen hub = null;
			OptionList general = null;
			RunFromSettings(
				delegate(BMMainForm form, BMMainFrame frame)
				{
					hub = (SettingsMainMenuScreen)Screen(frame);
					Assert.Equal("General options", Selected(hub.MainMenu));
					Key(form, Keys.Return);
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					general = (OptionList)((Hashtable)Field(hub, "_optionListMap"))["general"];
					Assert.True(general.Visible);
					Assert.False(hub.MainMenu.Visible);
					OptionListItem confirm = (OptionListItem)general.SelectedItem;
					Assert.Equal("Confirm on exit", confirm.Text);
					Assert.Equal("True", confirm.Selector.SelectedValue);
					Assert.Equal("Ask before Beyond Media closes", hub.Description.Text);
					Key(form, Keys.Right);
					Assert.Equal("False", confirm.Selector.SelectedValue);
					OptionListItem skin = (OptionListItem)general.Items[2];
					Assert.Equal("Plain", skin.Selector.SelectedName);		// the skins whose root is BeyondMediaSkin
					Key(form, Keys.Down, Keys.Down, Keys.Down);
					Assert.Equal("Idle time before the screen saver starts", hub.Description.Text);
					Key(form, Keys.Return);
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.True(hub.TextEntry.Visible);
					hub.TextEntry.Text = "900000";
					Key(form, Keys.Return);					// the entry's Done key
					Assert.False(hub.TextEntry.Visible);
					Assert.Equal("900000", ((OptionListItem)general.SelectedItem).Selector.SelectedValue);
					Key(form, Keys.Escape);					// back to the menu: the options are saved
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.Equal("Settings", Field(frame, "_currentScreenID"));
					Assert.True(hub.MainMenu.Visible);
					string saved = File.ReadAllText(Path.Combine(AppData, "BeyondMediaSettings.xml"));
					Assert.Matches(@"<Name>ConfirmOnExit</Name>\s*<Value>False</Value>", saved);
					Assert.Matches(@"<Name>ScreenSaverMs</Name>\s*<Value>900000</Value>", saved);
					Open(form, frame, "Search for music");
				},
				delegate(BMMainForm form, BMMainFrame frame)
				{
					Assert.True(hub.SearchMenu.Visible);
					Assert.Equal("Search my music folders", Selected(hub.SearchMenu));
					Key(form, Keys.Return);					// no music folders: refused, no search starts
					Assert.False(hub.MusicSearchDialog.Visible);
					Key(form, Keys.Escape);
				},
				delegate(BMMainForm form, BMMainFrame frame) { Assert.True(general.Visible); });		// back to the last option list shown
		}

		[Fact]
		public void ASkinChosenInSettingsAppliesAtOnce()
		{
			string skins = RalnoVia.Apps.BeyondMedia.SkinsDirectory, cyan = Path.Combine(skins, "Cyan.xml"), defaults = Path.Combine(skins, "CyanDefaults.xml");
			File.WriteAllText(cyan, File.ReadAllText(Path.Combine(skins, "Plain.xml")).Replace("Plain/SkinDefaults.xml", "CyanDefaults.xml"));
			File.WriteAllText(defaults, File.ReadAllText(Path.Combine(skins, "Plain", "SkinDefaults.xml")).Replace("Yellow", "Cyan"));
			SettingsMainMenuScreen hub = null;
			try
			{
				RunFromSettings(
					delegate(BMMainForm form, BMMainFrame frame) { hub = (SettingsMainMenuScreen)Screen(frame); Key(form, Keys.Return); },
					delegate(BMMainForm form, BMMainFrame frame)
					{
						OptionListItem skin = (OptionListItem)((OptionList)((Hashtable)Field(hub, "_optionListMap"))["general"]).Items[2];
						Key(form, Keys.Down, Keys.Down);
						for (int i = 0; i < 4 && skin.Selector.SelectedName != "Cyan"; i++)
							Key(form, i < 2 ? Keys.Right : Keys.Left);
						Assert.Equal("Cyan", skin.Selector.SelectedName);
						Key(form, Keys.Escape);					// saved: the frame is built again from the chosen skin
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						SettingsMainMenuScreen now = (SettingsMainMenuScreen)Screen(frame);
						Assert.NotSame(hub, now);
						Assert.Equal(System.Drawing.Color.Cyan, ((TextListItem)now.MainMenu.SelectedItem).TextWindow.Color);
					});
			}
			finally
			{
				File.Delete(cyan);
				File.Delete(defaults);
			}
		}

		static ArrayList Directories(string setting)
		{
			PropertyArray array;
			return SingletonConfig.Instance.GetPropertyArray(setting, out array) ? new ArrayList(array.Values) : new ArrayList();
		}

		[Fact]
		public void MainMenuSettingsHidesAnItemAndAShortcutKeepingPluginsHiddenEarlier()
		{
			string shortcuts = RalnoVia.Apps.BeyondMedia.ShortcutsDirectory, notes = Path.Combine(shortcuts, "Notes.txt");
			File.WriteAllText(notes, "a shortcut");
			MainMenuSettingsScreen screen = null;
			try
			{
				RunFromSettings(
					delegate(BMMainForm form, BMMainFrame frame)
					{
						SingletonConfig.Instance.SetPropertyArray("NoShowMainMenuPlugins", new ArrayList(new string[] { "Weather" }));
						Open(form, frame, "Main menu items");
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						screen = (MainMenuSettingsScreen)Screen(frame);
						Assert.Equal("Music", Selected(screen.Menu));
						Key(form, Keys.Right);					// Music: Don't Show
						Assert.Equal("False", ((OptionListItem)screen.Menu.SelectedItem).Selector.SelectedValue);
						while (Selected(screen.Menu) != "Notes")
							Key(form, Keys.Down);
						Key(form, Keys.Right, Keys.Escape);	// Notes: Don't Show, then leave: the changes are written
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal("Settings", Field(frame, "_currentScreenID"));
						Assert.Contains("<MenuItem Id=\"Music\" Label=\"Music\" Visible=\"False\">", File.ReadAllText(Path.Combine(AppData, "Menus.xml")));
						Assert.False(File.Exists(notes), "a hidden shortcut is deleted");
						Assert.Equal(new object[] { "Weather" }, Directories("NoShowMainMenuPlugins").ToArray());
						Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.MainMenu));
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						CenteredMenu menu = ((MainMenuScreen)Screen(frame)).MainMenu;
						Assert.Equal(9, menu.Items.Count);		// reloaded without Music and Notes
						Assert.Equal("Photos", BeyondMediaTests.Selected(menu));
					});
			}
			finally
			{
				SingletonConfig.Instance.Remove("NoShowMainMenuPlugins");
				File.Delete(notes);
			}
		}

		[Fact]
		public void SelectDirectoriesWarnsOnAnEmptyListAddsAFolderAndRemovesIt()
		{
			SelectDirectoriesScreen screen = null;
			using (TestFiles files = new TestFiles())
			try
			{
				RunFromSettings(
					delegate(BMMainForm form, BMMainFrame frame) { Open(form, frame, "Music folders"); },
					delegate(BMMainForm form, BMMainFrame frame)
					{
						screen = (SelectDirectoriesScreen)Screen(frame);
						Assert.Equal("Music folders", screen.Heading.Text);
						Assert.Equal("Review music folders", Selected(screen.MainMenu));
						Key(form, Keys.Return);				// nothing to review
						Assert.True(screen.NoDirectoriesWarning.Visible);
						Assert.Equal("No music folders yet.", screen.NoDirectoriesWarning.Message);
						Key(form, Keys.Return);				// Add a folder
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.False(screen.NoDirectoriesWarning.Visible);
						Assert.True(screen.DirectoryBrowser.Visible);
						screen.DirectoryBrowser.Navigator.BrowseDirectory(files.Dir);
						screen.DirectoryBrowser.Navigator.SelectedIndex = 1;	// this folder
						Key(form, Keys.Return);
						Assert.True(screen.ConfirmDirectoryAdd.Visible);
						Key(form, Keys.Return);				// Yes
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.True(screen.MainMenu.Visible);
						Key(form, Keys.Escape);				// leave: the list is written to the setting
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal(new object[] { files.Dir }, Directories("MusicDirectories").ToArray());
						Open(form, frame, "Music folders");
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Key(form, Keys.Down, Keys.Down);		// Remove music folders
						Key(form, Keys.Return);
						Assert.True(screen.DirectorySelector.Visible);
						Key(form, Keys.Down, Keys.Down, Keys.Return);	// check the folder
						Key(form, Keys.Up, Keys.Up, Keys.Return);		// Done
						Assert.True(screen.ConfirmDirectoryRemove.Visible);
						Key(form, Keys.Return);				// Yes
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.True(screen.MainMenu.Visible);
						Key(form, Keys.Escape);
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Empty(Directories("MusicDirectories"));
						SingletonConfig.Instance.SetPropertyArray("MusicDirectories", new ArrayList(new string[] { files.Dir, Directory.CreateDirectory(Path.Combine(files.Dir, "More")).FullName }));
						Open(form, frame, "Music folders");
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Key(form, Keys.Down, Keys.Down, Keys.Return);	// Remove music folders
						Key(form, Keys.Down, Keys.Down, Keys.Return);	// check the first folder
						Key(form, Keys.Up, Keys.Up, Keys.Return);		// Done
						Assert.True(screen.ConfirmDirectoryRemove.Visible);
						Key(form, Keys.Escape);							// not after all: back to the folders
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.False(screen.ConfirmDirectoryRemove.Visible);
						Assert.True(screen.DirectorySelector.Visible);
						Key(form, Keys.Down, Keys.Down, Keys.Return);	// uncheck the first folder
						Key(form, Keys.Down, Keys.Return);				// check the second
						Key(form, Keys.Up, Keys.Up, Keys.Up, Keys.Return);	// Done
						Assert.True(screen.ConfirmDirectoryRemove.Visible);
						Key(form, Keys.Return);							// Yes
					},
					delegate(BMMainForm form, BMMainFrame frame) { Key(form, Keys.Escape); },
					delegate(BMMainForm form, BMMainFrame frame) { Assert.Equal(new object[] { files.Dir }, Directories("MusicDirectories").ToArray()); });
			}
			finally
			{
				SingletonConfig.Instance.Remove("MusicDirectories");
			}
		}

		[Fact]
		public void OverScanMovesTheMarginsLiveAndSavesThem()
		{
			string[] names = { "OverscanLeftAdjustor", "OverscanTopAdjustor", "OverscanRightAdjustor", "OverscanBottomAdjustor" };
			try
			{
				RunFromSettings(
					delegate(BMMainForm form, BMMainFrame frame) { Open(form, frame, "Display position"); },
					delegate(BMMainForm form, BMMainFrame frame)
					{
						OverScanSettingsScreen screen = (OverScanSettingsScreen)Screen(frame);
						Key(form, Keys.Left);					// already at the edge: stays 0
						Key(form, Keys.Right, Keys.Right, Keys.Right, Keys.Down, Keys.Down);
						Assert.Equal(3, form.AdjustLeft);
						Assert.Equal(2, form.AdjustTop);
						Key(form, Keys.Return);				// now the bottom right corner
						Assert.StartsWith("Use the arrow keys to position the bottom right", screen.FirstInstruction.Text);
						Key(form, Keys.Left, Keys.Left, Keys.Up);
						Assert.Equal(-2, form.AdjustRight);
						Assert.Equal("Left: 3, Top: 2, Right: 2, Bottom: 1", screen.Settings.Text);
						Key(form, Keys.Return);				// save and leave
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.Equal("Settings", Field(frame, "_currentScreenID"));
						string saved = File.ReadAllText(Path.Combine(AppData, "BeyondMediaSettings.xml"));
						string[] values = { "3", "2", "-2", "-1" };
						for (int i = 0; i < names.Length; i++)
							Assert.Matches("<Name>" + names[i] + @"</Name>\s*<Value>" + values[i] + "</Value>", saved);
					});
			}
			finally
			{
				foreach (string name in names)
					SingletonConfig.Instance.Remove(name);
			}
		}

		[Fact]
		public void SystemVolumeMutesAndPowerAsksFirstAndShutsNothingDownHere()
		{
			try
			{
				RunFromSettings(
					delegate(BMMainForm form, BMMainFrame frame) { Open(form, frame, "System volume"); },
					delegate(BMMainForm form, BMMainFrame frame)
					{
						SystemVolumeSettingsScreen screen = (SystemVolumeSettingsScreen)Screen(frame);
						OptionListItem mute = (OptionListItem)screen.Menu.Items[0];
						Assert.Equal("Sound On", mute.Selector.SelectedName);
						Key(form, Keys.Right);
						Assert.Equal("Sound Off", mute.Selector.SelectedName);
						Assert.True(RalnoVia.Util.Helpers.Sound.GetMute());
						Key(form, Keys.Left, Keys.Escape);
						Assert.False(RalnoVia.Util.Helpers.Sound.GetMute());
					},
					delegate(BMMainForm form, BMMainFrame frame) { Open(form, frame, "Power"); },
					delegate(BMMainForm form, BMMainFrame frame)
					{
						PowerSettingsScreen screen = (PowerSettingsScreen)Screen(frame);
						Assert.Equal(1, screen.Menu.Items.Count);		// no shut down, suspend or hibernate where Windows' power calls are absent
						Assert.Equal("Log Off Your Computer", Selected(screen.Menu));
						Key(form, Keys.Return);
						Assert.True(screen.ConfirmDialog.Visible);
						Assert.Equal("Are you sure you want to log off your computer?", screen.ConfirmDialog.Message);
						Key(form, Keys.Return);				// No (chosen first)
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						PowerSettingsScreen screen = (PowerSettingsScreen)Screen(frame);
						Assert.False(screen.ConfirmDialog.Visible);
						Key(form, Keys.Return, Keys.Up, Keys.Return);	// Yes: the log-off call does nothing here
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						Assert.False(form.IsDisposed);
						Assert.Equal("Power", Field(frame, "_currentScreenID"));
					});
			}
			finally
			{
				RalnoVia.Util.Helpers.Sound.SetMute(false);
			}
		}

		[Fact]
		public void RunningProgramsListsWhatItCanSeeAndTheFileBrowserOpensAFile()
		{
			using (TestFiles files = new TestFiles())
			try
			{
				string docs = Path.Combine(files.Dir, "Docs"), marker = Path.Combine(files.Dir, "opened");
				Directory.CreateDirectory(docs);
				files.Write("Docs/open.sh", "#!/bin/sh\necho opened > \"" + marker + "\"\n");
				System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(docs, "open.sh") + "\"").WaitForExit();
				RunFromSettings(
					delegate(BMMainForm form, BMMainFrame frame) { new ShowScreen("RunningApplications").Execute(); },	// as the main menu's item
					delegate(BMMainForm form, BMMainFrame frame)
					{
						RunningApplicationsScreen screen = (RunningApplicationsScreen)Screen(frame);
						// here Windows Forms answers for the top-level windows: this program's own form
						Assert.False(screen.EmptyText.Visible);
						Assert.Equal(1, screen.Menu.Items.Count);
						Assert.Equal(form.Text, screen.ItemText.Text);
						Assert.Equal("Item 1 of 1", screen.ItemNumText.Text);
						Key(form, Keys.Return);					// brought to the front
						Assert.Equal("RunningApplications", Field(frame, "_currentScreenID"));
						SingletonConfig.Instance.SetPropertyArray("FileDirectories", new ArrayList(new string[] { docs }));
						Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.FileBrowser));
					},
					delegate(BMMainForm form, BMMainFrame frame)
					{
						FileBrowser browser = ((FileBrowserScreen)Screen(frame)).Browser;
						Assert.Equal(docs, browser.CurrentDirectory.FullName);		// the only file folder, opened at once
						for (int i = 0; i < browser.CurrentBrowser.Count && browser.CurrentBrowser.CurrentItem.DisplayName != "open.sh"; i++)
							Key(form, Keys.Down);
						Assert.Equal("open.sh", browser.CurrentBrowser.CurrentItem.DisplayName);
						Key(form, Keys.Return);					// opened the way the shell opens it
					},
					delegate(BMMainForm form, BMMainFrame frame) { Assert.True(File.Exists(marker), "the file was opened"); });
			}
			finally
			{
				SingletonConfig.Instance.Remove("FileDirectories");
			}
		}
	}
}
