using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using RalnoVia.BeyondMedia.SetupWizard;
using RalnoVia.Commands;
using RalnoVia.Configuration;
using RalnoVia.Serialization;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Xunit;
using Apps = RalnoVia.Apps;

namespace BeyondMedia.Tests
{
	/// <summary>The Setup Wizard (ZaltaRex) started in this process the way its Main does, with the data shipped beside it,
	/// driven with the keys of its Setup/InputBindings.xml; the settings file it shares with Beyond Media is restored afterwards.</summary>
	public class SetupWizardTests
	{
		/// <summary>One step of a run; returns false to be called again on the next tick (waiting for the program).</summary>
		delegate bool Step(SetupMainForm form, WizardFrame wizard);

		static readonly string Settings = Path.Combine(Apps.BeyondMedia.AppDataDirectory, "BeyondMediaSettings.xml");

		static void Key(Form form, Keys key)
		{
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(key) });
		}

		static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		static T Page<T>(WizardFrame wizard) where T : WizardPage
		{
			foreach (PageInfo pi in wizard.Pages)
				if (pi.Page is T)
					return (T)pi.Page;
			return null;
		}

		static string[] Dirs(object page)
		{
			return (string[])((ArrayList)Field(page, "_directories")).ToArray(typeof(string));
		}

		static string Setting(string settings, string name)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(settings);
			XmlNode node = doc.SelectSingleNode("//*[Name='" + name + "']");
			return node == null ? null : node.InnerXml;
		}

		// Drops the handlers that a finished run left on the static commands
		static void Unsubscribe(Command command, object target)
		{
			FieldInfo field = typeof(Command).GetField("Execute", BindingFlags.NonPublic | BindingFlags.Instance);
			Delegate handlers = (Delegate)field.GetValue(command);
			if (handlers != null)
				foreach (Delegate d in handlers.GetInvocationList())
					if (d.Target == target)
						handlers = Delegate.Remove(handlers, d);
			field.SetValue(command, handlers);
		}

		/// <summary>Runs the wizard searching searchDir; each step runs 0.5 s after the previous one has succeeded.
		/// Returns the settings file as the run left it.</summary>
		static string RunWizard(string searchDir, params Step[] steps)
		{
			string settings = File.ReadAllText(Settings);
			GetDefaultMapperDelegate mapper = Parser.GetDefaultMapper;
			Parser.GetDefaultMapper = SetupMainForm.GetDefaultMapper;		// as its static constructor does
			// the player control belongs to the thread that first names it; the search thread would otherwise (MediaSearcher
			// reaches it when flushing the library) and then die with it, leaving later tests waiting on Invoke
			Assert.NotNull(SingletonWMPlayer.Instance);
			Cursor.Position = System.Drawing.Point.Empty;		// the X pointer off the lists: the steps use the keys
			MediaSearcher searcher = SingletonMediaSearcher.Instance;
			searcher.SearchDirectories.Clear();
			if (searchDir != null)
				searcher.SearchDirectories.Add(searchDir);
			try
			{
				using (SetupMainForm form = new SetupMainForm())
				{
					typeof(SetupMainForm).GetMethod("InitializeGUIObjects", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
					typeof(SetupMainForm).GetMethod("FixupSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
					Assert.True(form.CreateGraphicsEnvironment());
					WizardFrame wizard = ((SetupMainFrame)form.MainFrame).WizardFrame;
					Queue pending = new Queue(steps);
					Exception failure = null;
					int tries = 0;
					Timer timer = new Timer();
					timer.Interval = 500;
					timer.Tick += delegate
					{
						try
						{
							if (pending.Count == 0)
								form.Dispose();				// steps done and still open: end the loop
							else if (((Step)pending.Peek())(form, wizard))
							{
								pending.Dequeue();
								tries = 0;
							}
							else if (++tries > 40)
								throw new TimeoutException("step " + (steps.Length - pending.Count) + " waited in vain");
						}
						catch (Exception e)
						{
							failure = e;
							searcher.Initialize(null);		// a search still running reports to no disposed form
							form.Dispose();
						}
						if (form.IsDisposed || failure != null)
							timer.Stop();
					};
					timer.Start();
					form.Run();
					timer.Stop();
					timer.Dispose();
					foreach (Command c in new Command[] { WizardFrame.NavigateNextCommand, WizardFrame.NavigateBackCommand, WizardFrame.NavigateToCommand, WizardFrame.FinishCommand, WizardFrame.CancelCommand })
						Unsubscribe(c, wizard);
					Unsubscribe(StandardCommands.Application.Exit, form);
					if (failure != null)
						throw new Exception("A step failed", failure);
				}
				return File.ReadAllText(Settings);
			}
			finally
			{
				typeof(SetupMainForm).GetMethod("FinalizeGUIObjects", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
				searcher.SearchDirectories.Clear();
				searcher.Initialize(null);
				Parser.GetDefaultMapper = mapper;
				SingletonInputManager.Instance.InputBindings.Remove("Wizard");
				SingletonInputManager.Instance.CurrentContext = string.Empty;
				File.WriteAllText(Settings, settings);
				foreach (string name in new string[] { "FileDirectories", "MusicDirectories", "PhotoDirectories", "VideoDirectories" })
					SingletonConfig.Instance.Remove(name);		// FixupSettings and the pages set them in memory; later tests get the shipped ones
				SingletonConfig.Instance.AddProperties(Settings);
			}
		}

		static void Write(string path, int size)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, new byte[size]);
		}

		[Fact]
		public void TheWizardWalksEveryPageSearchesAndFinishCommitsThePages()
		{
			using (TestFiles files = new TestFiles())
			{
				string root = Path.Combine(files.Dir, "root"), music = Path.Combine(root, "Music"), photos = Path.Combine(root, "Photos"), extra = Path.Combine(root, "Music Live");	// beside Music, not in it
				for (int i = 0; i < 3; i++) Write(Path.Combine(music, "s" + i + ".mp3"), 2000);
				for (int i = 0; i < 2; i++) Write(Path.Combine(photos, "p" + i + ".jpg"), 2000);
				Directory.CreateDirectory(extra);
				string skin = Path.Combine(Apps.BeyondMedia.SkinsDirectory, "TestSkin.xml");
				File.WriteAllText(skin, "<BeyondMediaSkin><ScreenPath Path=\"TestSkin\"/></BeyondMediaSkin>");
				Apps.Shared.AssociateFileType("avi", "BeyondMedia.Video");	// .avi is ours before the run: unchecking dissociates it
				ArrayList headings = new ArrayList();
				Step next = delegate(SetupMainForm form, WizardFrame wizard) { headings.Add(wizard.Heading.Text); Key(form, Keys.Right); return true; };
				try
				{
					string settings = RunWizard(root,
						delegate(SetupMainForm form, WizardFrame wizard)
						{
							Assert.Equal(9, wizard.Pages.Count);			// the Firefly page is dropped: no Firefly registry key
							Assert.Equal(0, wizard.CurrentPageIndex);
							headings.Add(wizard.Heading.Text);
							Key(form, Keys.Up);							// "Yes, start Beyond Media when I log on"
							Key(form, Keys.Return);						// activating an option goes on
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)	// the search page searches on arrival
						{
							if (SingletonMediaSearcher.Instance.IsSearchRunning || wizard.EnabledButtons != (WizardButton.Back | WizardButton.Next))
								return false;
							Assert.Equal("Search complete", ((SearchDirectoriesPage)wizard.CurrentPage).Status.Text);
							headings.Add(wizard.Heading.Text);
							Key(form, Keys.Left);						// back and forth
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard) { Assert.Equal(0, wizard.CurrentPageIndex); Key(form, Keys.Right); return true; },
						delegate(SetupMainForm form, WizardFrame wizard)
						{
							Assert.Equal(1, wizard.CurrentPageIndex);
							Key(form, Keys.Right);
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)	// music folders: the search's find, add one, remove it again
						{
							ConfigureDirectoryPage page = (ConfigureDirectoryPage)wizard.CurrentPage;
							headings.Add(wizard.Heading.Text);
							Assert.Equal(string.Join("|", new string[] { music }), string.Join("|", Dirs(page)));
							Key(form, Keys.Down);						// Add a folder
							Key(form, Keys.Return);
							Assert.True(page.DirectoryBrowser.Visible);
							page.DirectoryBrowser.SelectedDirectoryInfo = new DirectoryInfo(extra);
							Key(form, Keys.Return);						// into the folder
							Key(form, Keys.Down);
							Key(form, Keys.Return);						// "select this folder": asks
							Assert.True(page.ConfirmDirectoryAdd.Visible);
							Key(form, Keys.Return);						// Yes
							Assert.Equal(string.Join("|", new string[] { music, extra }), string.Join("|", Dirs(page)));
							Assert.True(page.MainMenu.Visible);
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)
						{
							ConfigureDirectoryPage page = (ConfigureDirectoryPage)wizard.CurrentPage;
							Key(form, Keys.Down);						// Remove folders
							Key(form, Keys.Return);
							Assert.True(page.DirectorySelector.Visible);
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)
						{
							ConfigureDirectoryPage page = (ConfigureDirectoryPage)wizard.CurrentPage;
							TextList list = page.DirectorySelector.DirectoryList;
							list.SelectedIndex = list.Items.Count - 1;	// the folder just added
							Key(form, Keys.Return);						// checks it
							Key(form, Keys.Right);						// asks
							Assert.True(page.ConfirmDirectoryRemove.Visible);
							Key(form, Keys.Return);						// Yes
							Assert.Equal(string.Join("|", new string[] { music }), string.Join("|", Dirs(page)));
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)
						{
							Key(form, Keys.Down);						// Done
							Key(form, Keys.Return);
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)	// photo folders: found by the search
						{
							if (wizard.CurrentPageIndex != 3)
								return false;
							headings.Add(wizard.Heading.Text);
							Assert.Equal(photos, string.Join("|", Dirs(wizard.CurrentPage)));
							for (int i = 0; i < 3; i++) Key(form, Keys.Down);		// Done
							Key(form, Keys.Return);
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)	// video folders: none; nothing to view
						{
							if (wizard.CurrentPageIndex != 4)
								return false;
							ConfigureDirectoryPage page = (ConfigureDirectoryPage)wizard.CurrentPage;
							headings.Add(wizard.Heading.Text);
							Assert.Empty(Dirs(page));
							Key(form, Keys.Return);						// View my video folders
							Assert.False(page.DirectorySelector.Visible);
							Assert.True(page.MainMenu.Visible);
							for (int i = 0; i < 3; i++) Key(form, Keys.Down);
							Key(form, Keys.Right);						// Next on Done
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)	// skins: Plain and the one made here, not the wizard's own
						{
							if (wizard.CurrentPageIndex != 5)
								return false;
							ConfigureSkinPage page = (ConfigureSkinPage)wizard.CurrentPage;
							headings.Add(wizard.Heading.Text);
							ArrayList names = new ArrayList();
							foreach (TextListItem item in page.SkinMenu.Items) names.Add(item.Text);
							names.Sort();
							Assert.Equal(new object[] { "Plain", "TestSkin" }, names.ToArray());
							page.SkinMenu.SelectedIndex = 0;
							if (((TextListItem)page.SkinMenu.SelectedItem).Text != "TestSkin") Key(form, Keys.Down);
							Key(form, Keys.Return);
							Assert.Equal("TestSkin.xml", page.CurrentSkin);
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)	// its check mark loaded (no load left running after the test)
						{
							SSTexture check;
							if (SingletonSkinLayer.Instance.Get("SetupCheck", wizard.BaseUri, out check) != CacheStatus.Found)
								return false;
							Key(form, Keys.Right);
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)	// audio types: the four of ConfigureAudioAssociations.xml, known to the registry (stubs/WindowsFileTypes), checked
						{
							if (wizard.CurrentPageIndex != 6)
								return false;
							ConfigureAssociationsPage page = (ConfigureAssociationsPage)wizard.CurrentPage;
							headings.Add(wizard.Heading.Text);
							Assert.Equal(5, page.AssociationsMenu.Items.Count);
							Assert.True(((CheckBoxListItem)page.AssociationsMenu.Items[1]).CheckBox.Checked);
							Key(form, Keys.Right);
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)	// video types: .avi unchecked here
						{
							if (wizard.CurrentPageIndex != 7)
								return false;
							ConfigureAssociationsPage page = (ConfigureAssociationsPage)wizard.CurrentPage;
							headings.Add(wizard.Heading.Text);
							Assert.Equal(1, page.AssociationsMenu.SelectedIndex);
							Key(form, Keys.Return);
							Assert.False(((CheckBoxListItem)page.AssociationsMenu.Items[1]).CheckBox.Checked);
							Key(form, Keys.Right);
							return true;
						},
						delegate(SetupMainForm form, WizardFrame wizard)	// auto-configure runs its phases, then offers Finish
						{
							if (wizard.EnabledButtons != WizardButton.Finish)
								return false;
							headings.Add(wizard.Heading.Text);
							Assert.True(((AutoConfigurePage)wizard.CurrentPage).CompleteIndicator.Visible);
							Key(form, Keys.End);						// Finish
							return true;
						});
					Assert.Equal(new object[] { "Start Beyond Media with Windows?", "Searching for your media", "Music folders", "Photo folders", "Video folders",
						"Choose a skin", "Music file types", "Video file types", "Setting up Beyond Media" }, headings.ToArray());
					Assert.True(File.Exists(Apps.BeyondMedia.StartupShortcutPath));
					using (RalnoVia.Util.ShellShortcut link = new RalnoVia.Util.ShellShortcut(Apps.BeyondMedia.StartupShortcutPath))
						Assert.Equal(Apps.BeyondMedia.BeyondMediaExecutablePath, link.Path);
					Assert.Contains("<Value>TestSkin.xml</Value>", Setting(settings, "SkinFile"));
					Assert.Contains(music, Setting(settings, "MusicDirectories"));
					Assert.DoesNotContain(extra, Setting(settings, "MusicDirectories"));
					Assert.Contains(photos, Setting(settings, "PhotoDirectories"));
					using (RegistryKey mp3 = Registry.ClassesRoot.OpenSubKey(".mp3"))
						Assert.Equal("BeyondMedia.Audio", mp3.GetValue(""));
					using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(".avi"))
						Assert.Null(key.GetValue(""));
					using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(".mpeg"))		// mpg's other extension
						Assert.Equal("BeyondMedia.Video", key.GetValue(""));
				}
				finally
				{
					File.Delete(skin);
					File.Delete(Apps.BeyondMedia.StartupShortcutPath);
					foreach (string ext in new string[] { "mp3", "wma", "wav", "m4a", "m4b", "avi", "wmv", "mpg", "mpeg", "mpe" })
						Apps.Shared.DissociateFileType(ext);
				}
			}
		}

		/// <summary>With no search folders the search walks the whole file system (on Linux "/", whose /proc links lead back up
		/// the tree) and ends; Escape while it runs asks about the search alone, not about quitting too.</summary>
		[Fact]
		public void TheSearchWithNoFoldersEndsAndEscapeAsksOnce()
		{
			RunWizard(null,
				delegate(SetupMainForm form, WizardFrame wizard) { Key(form, Keys.Return); return true; },	// No; on to the search
				delegate(SetupMainForm form, WizardFrame wizard)
				{
					Assert.True(SingletonMediaSearcher.Instance.IsSearchRunning);
					Key(form, Keys.Escape);
					Assert.True(((SearchDirectoriesPage)wizard.CurrentPage).ConfirmSearchCancel.Visible, "asks to stop searching");
					Assert.False(wizard.CancelConfirmDialog.Visible, "does not also ask to quit");
					Key(form, Keys.Escape);							// goes on searching
					return true;
				},
				delegate(SetupMainForm form, WizardFrame wizard)
				{
					if (SingletonMediaSearcher.Instance.IsSearchRunning)
						return false;
					Assert.Equal("Search complete", ((SearchDirectoriesPage)wizard.CurrentPage).Status.Text);
					return true;
				});
		}

		[Fact]
		public void CancelAsksFirstAndCommitsNothing()
		{
			using (TestFiles files = new TestFiles())
			{
				bool closed = false;
				RunWizard(files.Dir,
					delegate(SetupMainForm form, WizardFrame wizard)
					{
						form.Closed += delegate { closed = true; };
						Key(form, Keys.Up);								// Yes, start with Windows
						Key(form, Keys.Escape);							// Wizard.Cancel asks
						Assert.True(wizard.CancelConfirmDialog.Visible, "asks");
						Key(form, Keys.Return);							// No
						return true;
					},
					delegate(SetupMainForm form, WizardFrame wizard)
					{
						Assert.False(wizard.CancelConfirmDialog.Visible, "still running");
						Assert.False(closed);
						Key(form, Keys.Escape);
						return true;
					},
					delegate(SetupMainForm form, WizardFrame wizard)
					{
						Key(form, Keys.Up);								// Yes
						Key(form, Keys.Return);
						Assert.Equal(WizardState.Canceled, wizard.WizardState);
						return true;
					});
				Assert.True(closed, "the wizard closed");
				Assert.False(File.Exists(Apps.BeyondMedia.StartupShortcutPath));
			}
		}

		[Fact]
		public void WithFireflyItsPageRewritesTheGlobalProfileAndNoRemovesTheStartupShortcut()
		{
			const string product = @"SOFTWARE\RalnoVia Media\Beyond Media", firefly = @"SOFTWARE\RalnoVia Media\Firefly";
			string global = Path.Combine(Apps.Firefly.FireflyProfilesDirectory, "Global.xml"), exe = Path.Combine("/opt/bm", "QuataVio.exe");
			using (TestFiles files = new TestFiles())
			try
			{
				Registry.LocalMachine.CreateSubKey(firefly).Close();
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(product)) { key.SetValue("InstallDir", "/opt/bm"); key.SetValue("GUIExecutable", "QuataVio.exe"); }
				File.WriteAllText(global, "<Profile><Actions Button=\"Music\" Description=\"old\"><PlaySoundAction Sound=\"Select\"/></Actions></Profile>");
				using (RalnoVia.Util.ShellShortcut link = new RalnoVia.Util.ShellShortcut(Apps.BeyondMedia.StartupShortcutPath)) { link.Path = "x"; link.Save(); }
				RunWizard(files.Dir,
					delegate(SetupMainForm form, WizardFrame wizard)
					{
						Assert.Equal(10, wizard.Pages.Count);
						ConfigureStartupPage page = (ConfigureStartupPage)wizard.CurrentPage;
						Assert.Equal(0, page.Options.SelectedIndex);	// the shortcut exists: Yes
						Key(form, Keys.Down);
						Key(form, Keys.Return);							// No
						return true;
					},
					delegate(SetupMainForm form, WizardFrame wizard)
					{
						if (SingletonMediaSearcher.Instance.IsSearchRunning)
							return false;
						Assert.True(wizard.NavigateTo("Firefly"), "the Firefly page is there");
						Key(form, Keys.Return);							// Yes, use the Firefly buttons
						return true;
					},
					delegate(SetupMainForm form, WizardFrame wizard)
					{
						Assert.Equal("Choose a skin", wizard.Heading.Text);
						Key(form, Keys.End);							// Finish
						return true;
					});
				Assert.False(File.Exists(Apps.BeyondMedia.StartupShortcutPath));
				XmlDocument doc = new XmlDocument();
				doc.Load(global);
				Assert.Equal(5, doc.SelectNodes("/Profile/Actions").Count);
				XmlElement music = (XmlElement)doc.SelectSingleNode("/Profile/Actions[@Button='Music']/LaunchAction");
				Assert.Equal(exe, music.GetAttribute("Program"));
				Assert.Equal("/startscreen music", music.GetAttribute("Arguments"));
				Assert.Equal("Beyond Music", ((XmlElement)music.ParentNode).GetAttribute("Description"));
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(firefly, false);
				Registry.LocalMachine.DeleteSubKeyTree(product, false);
				File.Delete(global);
				File.Delete(Apps.BeyondMedia.StartupShortcutPath);
			}
		}

		/// <summary>HelperApplication /unregister undoes the associations by reading the two page files as it does:
		/// each FileAssociation's ConfiguredFileClass must be the class the page's Commit writes.</summary>
		[Fact]
		public void TheAssociationListsNameTheClassTheirPagesWrite()
		{
			foreach (string name in new string[] { "ConfigureAudioAssociations.xml", "ConfigureVideoAssociations.xml" })
			{
				string path = Path.Combine(Apps.BeyondMedia.SetupDirectory, name);
				GetDefaultMapperDelegate mapper = Parser.GetDefaultMapper;
				ParserContext context = new ParserContext();
				context.Mapper = SetupMainForm.DefaultMapper;
				Parser.GetDefaultMapper = mapper;
				ConfigureAssociationsPage page = (ConfigureAssociationsPage)Parser.LoadFile(path, context);
				Assert.NotNull(page);
				XmlDocument doc = new XmlDocument();
				doc.Load(path);
				XmlNamespaceManager ns = new XmlNamespaceManager(new NameTable());
				ns.AddNamespace("ns", Mapper.DefaultNamespace);
				XmlNodeList list = doc.SelectNodes("//ns:FileAssociation", ns);
				Assert.Equal(page.Associations.Count, list.Count);
				foreach (FileClass fileClass in page.FileClasses.Values)
					foreach (XmlElement element in list)
						Assert.Equal(fileClass.RegisteredFileClass, element.GetAttribute("ConfiguredFileClass"));
			}
		}
	}
}
