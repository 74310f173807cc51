using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp;
using Microsoft.Win32;
using RalnoVia.BeyondMedia;
using RalnoVia.BeyondMedia.HelperApp;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Xunit;
using Apps = RalnoVia.Apps;

namespace BeyondMedia.Tests
{
	/// <summary>The helper program's verbs run through its Main in this process (so the registry it writes is this machine's Mono
	/// registry); its installer dialogs are driven by a timer between frames. Packages are cabinets made by gcab.</summary>
	public class HelperApplicationTests
	{
		const string AutoPlay = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\";
		static readonly string Helper = typeof(HelperApplication).Assembly.Location;
		static readonly string Player = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuataVio.exe");

		static void Main(params string[] args)
		{
			typeof(HelperApplication).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
		}

		static string Value(RegistryKey root, string key, string name)
		{
			using (RegistryKey k = root.OpenSubKey(key))
				return k == null ? null : (string)k.GetValue(name);
		}

		/// <summary>gcab -c -z package files (names relative to dir, subfolders stored with backslashes)</summary>
		static string Pack(string package, string dir, params string[] files)
		{
			ProcessStartInfo start = new ProcessStartInfo("gcab", "-c -z \"" + package + "\" " + string.Join(" ", files));
			start.WorkingDirectory = dir;
			start.UseShellExecute = false;
			using (Process gcab = Process.Start(start))
			{
				gcab.WaitForExit();
				Assert.Equal(0, gcab.ExitCode);
			}
			return package;
		}

		static string Manifest(string name, string installTo, string version)
		{
			return "<Package><Name>" + name + "</Name><InstallTo>" + installTo + "</InstallTo><Author>Ralno</Author><Description>A " + name
				+ " for the tests</Description><Version>" + version + "</Version><Website>http://127.0.0.1/" + name + "</Website></Package>";
		}

		/// <summary>Runs the helper with args; each step runs 0.3 s after the previous one, posted to the helper's message loop (so a step
		/// may open a message box that the next step answers). Forms still open after the last step are closed.</summary>
		static void RunHelper(string[] args, params MethodInvoker[] steps)
		{
			Queue pending = new Queue(steps);
			Exception failure = null;
			Control poster = new Control();
			poster.CreateControl();
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += delegate
			{
				if (pending.Count == 0 || failure != null)
				{
					foreach (Form form in new ArrayList(Application.OpenForms))
						if (form is BaseInstallerForm || form.GetType().Name == "MessageBoxForm")
							form.Close();
					return;
				}
				MethodInvoker step = (MethodInvoker)pending.Dequeue();
				MethodInvoker run = delegate
				{
					try { step(); }
					catch (Exception e) { failure = e; }
				};
				poster.BeginInvoke(run);
			};
			timer.Start();
			try
			{
				Main(args);
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
				poster.Dispose();
			}
			if (failure != null)
				throw new Exception("A step failed", failure);
			Assert.Equal(0, pending.Count);
		}

		static Form Open(string typeName)
		{
			foreach (Form form in Application.OpenForms)
				if (form.GetType().Name == typeName && form.Visible)
					return form;
			throw new Exception("No " + typeName + " is open");
		}

		/// <summary>Answers the open message box; returns its text</summary>
		static string Answer(DialogResult answer)
		{
			Form box = Open("MessageBoxForm");
			box.DialogResult = answer;
			return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
		}

		[Fact]
		public void RegisterWritesThePackageTypesShellVerbsAndAutoPlayHandlersAndUnregisterRemovesThem()
		{
			bool makeShell = Registry.ClassesRoot.OpenSubKey("exefile") == null, makeAutoPlay = Registry.LocalMachine.OpenSubKey(AutoPlay.TrimEnd('\\')) == null;
			if (makeShell)
				Registry.ClassesRoot.CreateSubKey(@"exefile\shell").Close();		// keys Windows has, which /register only opens
			if (makeAutoPlay)
				foreach (string arrival in new string[] { "PlayCDAudioOnArrival", "PlayDVDMovieOnArrival" })
					Registry.LocalMachine.CreateSubKey(AutoPlay + @"EventHandlers\" + arrival).Close();
			try
			{
				Main("/register");
				Assert.Equal("bmpluginfile", Value(Registry.ClassesRoot, ".bmplugin", ""));
				Assert.Equal("\"" + Helper + "\" /installplugin \"%1\"", Value(Registry.ClassesRoot, @"bmpluginfile\shell\open\command", ""));
				Assert.Equal("\"" + Helper + "\" /installskin \"%1\"", Value(Registry.ClassesRoot, @"bmskinfile\shell\open\command", ""));
				Assert.Equal(Player + ",0", Value(Registry.ClassesRoot, @"bmskinfile\DefaultIcon", ""));
				Assert.Equal("\"" + Helper + "\" /addtomainmenu \"%1\"", Value(Registry.ClassesRoot, @"exefile\shell\Add to Beyond Media Main Menu\command", ""));
				Assert.Equal("", Value(Registry.LocalMachine, AutoPlay + @"EventHandlers\PlayDVDMovieOnArrival", "OBRALIXPlayDVDOnArrival"));
				Assert.Equal("RalnoVia.AutoPlay.AudioCD", Value(Registry.LocalMachine, AutoPlay + @"Handlers\OBRALIXPlayCDOnArrival", "InvokeProgID"));
				Assert.Equal("\"" + Player + "\" /playcd %1", Value(Registry.ClassesRoot, @"RalnoVia.AutoPlay.AudioCD\shell\play\command", ""));

				Main("/unregister");
				foreach (string key in new string[] { ".bmplugin", "bmpluginfile", ".bmskin", "bmskinfile", "RalnoVia.AutoPlay.AudioCD", "RalnoVia.AutoPlay.VideoDVD",
					@"exefile\shell\Add to Beyond Media Main Menu" })
					using (RegistryKey k = Registry.ClassesRoot.OpenSubKey(key))
						Assert.True(k == null, key + " is left");
				Assert.Null(Value(Registry.LocalMachine, AutoPlay + @"EventHandlers\PlayCDAudioOnArrival", "OBRALIXPlayCDOnArrival"));
				using (RegistryKey k = Registry.LocalMachine.OpenSubKey(AutoPlay + @"Handlers\OBRALIXPlayDVDOnArrival"))
					Assert.Null(k);
			}
			finally
			{
				if (makeShell)
					Registry.ClassesRoot.DeleteSubKeyTree("exefile");
				if (makeAutoPlay)
					Registry.LocalMachine.DeleteSubKeyTree(AutoPlay.TrimEnd('\\'));
			}
		}

		[Fact]
		public void UnregisterUndoesOnlyTheAssociationsTheSetupWizardMade()
		{
			string page = Path.Combine(Apps.BeyondMedia.SetupDirectory, "ConfigureAudioAssociations.xml");
			string shipped = File.Exists(page) ? File.ReadAllText(page) : null;
			File.WriteAllText(page, "<WizardPage xmlns=\"http://www.ralnovia.com/2004/05/xaml\"><ConfigureAssociationsPage.Associations>"
				+ "<FileAssociation Extension=\"bmta\" OtherExtensions=\"bmtb, bmtc\" ConfiguredFileClass=\"BeyondMedia.Audio\" />"
				+ "</ConfigureAssociationsPage.Associations></WizardPage>");
			string[] classes = { ".bmta", "BeyondMedia.Audio", ".bmtb", "BeyondMedia.Audio", ".bmtc", "OtherPlayer.Audio" };
			for (int i = 0; i < classes.Length; i += 2)
				Apps.Shared.AssociateFileType(classes[i], classes[i + 1]);
			try
			{
				Main("/unregister");
				Assert.Null(Value(Registry.ClassesRoot, ".bmta", ""));
				Assert.Null(Value(Registry.ClassesRoot, ".bmtb", ""));		// listed after ", "
				Assert.Equal("OtherPlayer.Audio", Value(Registry.ClassesRoot, ".bmtc", ""));	// another program's
			}
			finally
			{
				for (int i = 0; i < classes.Length; i += 2)
					Registry.ClassesRoot.DeleteSubKeyTree(classes[i]);
				if (shipped == null)
					File.Delete(page);
				else
					File.WriteAllText(page, shipped);
			}
		}

		[Fact]
		public void AddToMainMenuPutsAShortcutThatTheMainMenuShowsAndStarts()
		{
			using (TestFiles files = new TestFiles())
			{
				string notes = files.Write("Notes.sh", "#!/bin/sh\ntouch \"$0.started\"\n");
				Process.Start("chmod", "+x \"" + notes + "\"").WaitForExit();
				string link = Path.Combine(Apps.BeyondMedia.ShortcutsDirectory, "Notes.lnk");
				string site = Path.Combine(Apps.BeyondMedia.ShortcutsDirectory, "Site.url");
				try
				{
					Main("/addtomainmenu", "\"" + notes + "\"", "/addtomainmenu", files.Write("Site.url", "[InternetShortcut]\r\nURL=http://127.0.0.1/\r\n"));
					Assert.Equal(notes, new RalnoVia.Util.ShellShortcut(link).Path);
					Assert.True(File.Exists(site));
					BeyondMediaTests.RunBeyondMedia(
						delegate(BMMainForm form, BMMainFrame frame) { Assert.True(frame.ShowDefaultScreen(ScreenDefaultType.MainMenu)); },
						delegate(BMMainForm form, BMMainFrame frame)
						{
							System.Collections.Generic.List<string> labels = new System.Collections.Generic.List<string>();
							foreach (IMenuItemInfo item in ((MainMenuScreen)BeyondMediaTests.Field(frame, "_currentScreen")).MainMenu.Items)
								labels.Add(item.DisplayText);
							Assert.Contains("Notes", labels);
							Assert.Contains("Site", labels);
							CenteredMenu menu = ((MainMenuScreen)BeyondMediaTests.Field(frame, "_currentScreen")).MainMenu;
							while (BeyondMediaTests.Selected(menu) != "Notes")
								BeyondMediaTests.Key(form, Keys.Down);
							BeyondMediaTests.Key(form, Keys.Return);		// starts the link's target
						},
						delegate(BMMainForm form, BMMainFrame frame) { Assert.True(File.Exists(notes + ".started")); });
				}
				finally
				{
					foreach (string file in new string[] { link, site, Path.Combine(Apps.BeyondMedia.ShortcutIconsDirectory, "Notes.png"),
						Path.Combine(Apps.BeyondMedia.ShortcutIconsDirectory, "Site.png") })
						File.Delete(file);
				}
			}
		}

		[Fact]
		public void RegisterKeyIsRefusedAndLogged()
		{
			using (TestFiles files = new TestFiles())
			{
				string request = files.Write("key.xml", "<ssupgradestore-bmupgrade-request><ss-productkey>ABCDE-FGHIJ</ss-productkey></ssupgradestore-bmupgrade-request>");
				string noKey = files.Write("nokey.xml", "<ssupgradestore-bmupgrade-request />");
				FieldInfo logFile = typeof(RalnoVia.Logging).GetField("_logFile", BindingFlags.NonPublic | BindingFlags.Static);
				object logged = logFile.GetValue(null);
				logFile.SetValue(null, Path.Combine(files.Dir, "HelperApplication.log"));
				try
				{
					Main("/registerkey", request, "/registerkey", noKey);
				}
				finally
				{
					logFile.SetValue(null, logged);
				}
				string log = File.ReadAllText(Path.Combine(files.Dir, "HelperApplication.log"));
				Assert.Contains("Failed to register the product key (" + request + ")\r\n" + typeof(UnauthorizedAccessException).FullName, log);
				Assert.Contains("Failed to register the product key (" + noKey + ")\r\nThe product key was not found in the given file.", log);
			}
		}

		[Fact]
		public void InstallPluginShowsTheManifestInstallsWithProgressAsksBeforeReplacingAndBeyondMediaLoadsIt()
		{
			string installed = Path.Combine(Apps.BeyondMedia.PluginsDirectory, "Hello");
			using (TestFiles files = new TestFiles())
			{
				string bin = AppDomain.CurrentDomain.BaseDirectory;
				CompilerParameters options = new CompilerParameters(new string[] { Path.Combine(bin, "RalnoVia.ViewScape.dll"), Path.Combine(bin, "RalnoVia.dll"),
					Path.Combine(bin, "Microsoft.DirectX.dll"), "System.Windows.Forms.dll", "System.Drawing.dll" },
					Path.Combine(files.Dir, "HelloPlugin.dll"));
				CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options,
					"namespace Hello { public class HelloScreen : RalnoVia.ViewScape.Widgets.ScreenBase { } }");
				Assert.False(compiled.Errors.HasErrors, compiled.Errors.Count > 0 ? compiled.Errors[0].ToString() : "");
				files.Write("manifest.xml", Manifest("Hello Plugin", "Hello", "1.2.0.0"));
				files.Write("Plugins.xml", "<PluginInfoList xmlns=\"http://www.ralnovia.com/2004/05/xaml\"><PluginInfo OutputFilename=\"HelloPlugin.dll\">"
					+ "<PluginInfo.Screens><ScreenInfoList><ScreenInfo Class=\"Hello.HelloScreen\" ScreenID=\"Hello\" /></ScreenInfoList></PluginInfo.Screens></PluginInfo></PluginInfoList>");
				string package = Pack(Path.Combine(files.Dir, "hello.bmplugin"), files.Dir, "manifest.xml", "Plugins.xml", "HelloPlugin.dll");
				BaseInstallerForm dialog = null;
				try
				{
					RunHelper(new string[] { "/installplugin", package },
						delegate
						{
							dialog = (BaseInstallerForm)Open("PluginInstallerForm");
							Assert.Equal(new string[] { "Hello Plugin", "Ralno", "1.2.0.0", "A Hello Plugin for the tests", "http://127.0.0.1/Hello Plugin" },
								new string[] { dialog.PackageNameText, dialog.AuthorText, dialog.VersionText, dialog.DescriptionText, dialog.WebsiteUrl });
							Assert.False(dialog.ProgressBar.Visible);
							dialog.InstallButton.PerformClick();
							Assert.True(dialog.ProgressBar.Visible);
							Assert.Equal(3, dialog.ProgressBar.Maximum);
							Assert.Equal(3, dialog.ProgressBar.Value);
							Assert.Equal("Done", dialog.CancelInstallButton.Text);
							dialog.CancelInstallButton.PerformClick();
						});
					Assert.True(dialog.IsDisposed, "Done closes the installer");
					Assert.True(File.Exists(Path.Combine(installed, "HelloPlugin.dll")) && File.Exists(Path.Combine(installed, "manifest.xml")));

					files.Write("manifest.xml", Manifest("Hello Plugin", "Hello", "1.3.0.0"));
					Pack(package, files.Dir, "manifest.xml", "Plugins.xml", "HelloPlugin.dll");
					string question = null;
					RunHelper(new string[] { "/installplugin", package },
						delegate { ((BaseInstallerForm)Open("PluginInstallerForm")).InstallButton.PerformClick(); },
						delegate { question = Answer(DialogResult.No); });
					Assert.Contains("Installed Version: 1.2.0.0\nNew Version: 1.3.0.0", question);

					BeyondMediaTests.RunBeyondMedia(delegate(BMMainForm form, BMMainFrame frame)
					{
						ScreenBase hello = Array.Find(SingletonPluginRepository.Instance.GetScreens(), delegate(ScreenBase s) { return s.GetType().FullName == "Hello.HelloScreen"; });
						Assert.Equal("Hello", hello.ID);
					});
				}
				finally
				{
					if (Directory.Exists(installed))
						Directory.Delete(installed, true);
					SingletonPluginRepository.Instance.Initialize(new ScreenBase[0], new RalnoVia.Menus.MenuItem[0], new RalnoVia.Menus.MenuItem[0], new OptionList[0], new Window[0]);
				}
			}
		}

		[Fact]
		public void APackageWithoutAManifestIsRefused()
		{
			using (TestFiles files = new TestFiles())
			{
				files.Write("Plugins.xml", "<PluginInfoList xmlns=\"http://www.ralnovia.com/2004/05/xaml\" />");
				string package = Pack(Path.Combine(files.Dir, "bare.bmplugin"), files.Dir, "Plugins.xml");
				string message = null;
				RunHelper(new string[] { "/installplugin", package }, delegate { message = Answer(DialogResult.OK); });
				Assert.Equal("The plugin manifest could not be found.  This file is required to install a plugin.", message);
			}
		}

		[Fact]
		public void APluginThatCannotBeRegisteredIsTakenBackOut()
		{
			string installed = Path.Combine(Apps.BeyondMedia.PluginsDirectory, "Broken");
			using (TestFiles files = new TestFiles())
			{
				files.Write("manifest.xml", Manifest("Broken", "Broken", "1.0").Replace("</Package>", "<Register Type=\"RegisterAssembly\">Broken.dll</Register></Package>"));
				files.Write("Broken.dll", "not an assembly");
				string package = Pack(Path.Combine(files.Dir, "broken.bmplugin"), files.Dir, "manifest.xml", "Broken.dll");
				string message = null;
				try
				{
					RunHelper(new string[] { "/installplugin", package },
						delegate { ((BaseInstallerForm)Open("PluginInstallerForm")).InstallButton.PerformClick(); },
						delegate { message = Answer(DialogResult.OK); });
					Assert.StartsWith("There was an error registering the plugin: Could not find regasm.exe", message);
					Assert.False(Directory.Exists(installed), "the extracted files and their folder are gone");
					Assert.True(Directory.Exists(Apps.BeyondMedia.PluginsDirectory));
				}
				finally
				{
					if (Directory.Exists(installed))
						Directory.Delete(installed, true);
				}
			}
		}

		[Fact]
		public void ARegisterPathWrittenWithABackslashIsFound()
		{
			string installed = Path.Combine(Apps.BeyondMedia.PluginsDirectory, "Tool");
			string copied = Path.Combine(Apps.BeyondMedia.InstallDirectory, "tool.txt");
			using (TestFiles files = new TestFiles())
			{
				files.Write("manifest.xml", Manifest("Tool", "Tool", "1.0").Replace("</Package>", "<Register>files\\tool.txt</Register></Package>"));
				Directory.CreateDirectory(Path.Combine(files.Dir, "files"));
				files.Write("files/tool.txt", "tool");
				string package = Pack(Path.Combine(files.Dir, "tool.bmplugin"), files.Dir, "manifest.xml", "files/tool.txt");
				try
				{
					RunHelper(new string[] { "/installplugin", package },
						delegate { ((BaseInstallerForm)Open("PluginInstallerForm")).InstallButton.PerformClick(); });
					Assert.Equal("tool", File.ReadAllText(copied));
					Assert.True(File.Exists(Path.Combine(installed, "files", "tool.txt")));
				}
				finally
				{
					if (Directory.Exists(installed))
						Directory.Delete(installed, true);
					File.Delete(copied);
				}
			}
		}

		[Fact]
		public void InstallSkinInstallsASkinThatTheSkinChooserLists()
		{
			string skins = Apps.BeyondMedia.SkinsDirectory;
			using (TestFiles files = new TestFiles())
			{
				files.Write("manifest.xml", Manifest("Tiny", "Tiny", "1.0"));
				files.Write("Tiny.xml", "<BeyondMediaSkin ScreenPath=\"Tiny\"><SkinPreview Path=\"Tiny/preview.png\" /></BeyondMediaSkin>");
				Directory.CreateDirectory(Path.Combine(files.Dir, "Tiny"));
				File.Copy(Path.Combine(skins, "Plain", "SkinDefaults.xml"), Path.Combine(files.Dir, "Tiny", "SkinDefaults.xml"));
				string package = Pack(Path.Combine(files.Dir, "tiny.bmskin"), files.Dir, "manifest.xml", "Tiny.xml", "Tiny/SkinDefaults.xml");
				try
				{
					RunHelper(new string[] { "/installskin", package },
						delegate
						{
							BaseInstallerForm dialog = (BaseInstallerForm)Open("SkinInstallerForm");
							Assert.Equal("Tiny", dialog.PackageNameText);
							dialog.InstallButton.PerformClick();
							Assert.Equal("Done", dialog.CancelInstallButton.Text);
							dialog.CancelInstallButton.PerformClick();
						});
					Assert.True(File.Exists(Path.Combine(skins, "Tiny", "SkinDefaults.xml")));
					Assert.True(File.Exists(Path.Combine(skins, "Tiny", "manifest.xml")), "the manifest goes into the skin's folder");
					Assert.False(File.Exists(Path.Combine(skins, "manifest.xml")));
					System.Collections.Generic.List<string> listed = new System.Collections.Generic.List<string>();
					foreach (RalnoVia.Configuration.SettingValue value in new SkinFileSettings())
						listed.Add((string)value.Value);
					Assert.Contains("Tiny.xml", listed);
				}
				finally
				{
					File.Delete(Path.Combine(skins, "Tiny.xml"));
					if (Directory.Exists(Path.Combine(skins, "Tiny")))
						Directory.Delete(Path.Combine(skins, "Tiny"), true);
				}
			}
		}

		/// <summary>A cabinet as Microsoft's makecab writes MSZIP: the second and third blocks refer back into the block before.</summary>
		const string HistoryCabinet = "TVNDRgAAAABiAgAAAAAAACwAAAAAAAAAAwEBAAEAAAAAAAAASAAAAAMAAQCABgEAAAAAAAAAAAAAACAAaGlzdG9yeS50eHQAAAAAADgBAIBDS+3Tu01DQRRF"
			+ "0RyJHlwC8zGf1DlFWLIDJxDTPSnarwKkFZ5sa+6sy/3n++t2+rzfHtfTy/PT5e8e2TN7Ze/sc/Zr9lv2e/ZHew6BLRxNHG0cjRytHM0c7RwNHS2dLZ2Ht2zp"
			+ "bOls6WzpbOls6WzpbOlq6WrpOpy9paulq6Wrpaulq6Wrpbulu6W7pfvwQ1u6W7pbulu6W7pbyhFHHHHEEUccccQRRxxxxBFHHHHEEUccccQRRxxxxBFHHHHE"
			+ "EUccccQRRxxxxBFHHHHEEUccccQRRxxxxBFHHHHEEUccccQRRxxxxBFHHHHEEUccccQRRxxxxBFHHHHEEUccccQRRxxxxBFHHHHEEUccccQRRxxxxBFHHHHE"
			+ "EUccccQRRxxxxBFHHHHEEUccccQRRxxxxBFHHP1LR78AAAAAswAAgENL7dMxDQAAAMOgf0n9250R8IBHHnnkkUceeeSRRx555JFHHnnkkUceeeSRRx555JFH"
			+ "HnnkkUceeeSRRx555JFHHnnkkUceeeSRRx555JFHHnnkkUceeeSRRx555JFHHnnkkUceeeSRRx555JFHHnnkkUceeeSRRx555JFHHnnkkUceeeSRRx555JFH"
			+ "HnnkkUceeeSRRx555JFHHnnkkUceeeSRRx555JFHHnnkkUceedQOAAAAABcAgAZDSxvNR6P5aDQfjeaj0Xw0mo8GIh8BAA==";

		[Fact]
		public void CabinetFileReadsMSZipBlocksThatReferBackIntoThePreviousBlock()
		{
			using (TestFiles files = new TestFiles())
			{
				string cab = Path.Combine(files.Dir, "history.cab");
				File.WriteAllBytes(cab, System.Convert.FromBase64String(HistoryCabinet));
				string text = Path.Combine(files.Dir, "history.txt");
				Assert.True(new CabinetFile(cab).ExtractFile("HISTORY.TXT", text));
				string[] lines = File.ReadAllLines(text);
				Assert.Equal(4000, lines.Length);
				Assert.Equal("Beyond Media 49", lines[3999]);
			}
		}

		[Fact]
		public void DeleteExtractedFilesTakesBackOnlyWhatExtractWrote()
		{
			using (TestFiles files = new TestFiles())
			{
				Directory.CreateDirectory(Path.Combine(files.Dir, "in", "Sub"));
				File.WriteAllText(Path.Combine(files.Dir, "in", "a.txt"), "a");
				File.WriteAllText(Path.Combine(files.Dir, "in", "Sub", "b.txt"), "b");
				CabinetFile cabinet = new CabinetFile(Pack(Path.Combine(files.Dir, "ab.cab"), Path.Combine(files.Dir, "in"), "a.txt", "Sub/b.txt"));
				string dest = Path.Combine(files.Dir, "out");
				string kept = Path.Combine(dest, "kept.txt");
				Directory.CreateDirectory(dest);
				File.WriteAllText(kept, "kept");
				ArrayList done = new ArrayList();
				Assert.True(cabinet.Extract(dest, delegate(object sender, RalnoVia.BeyondMedia.HelperApp.ProgressEventArgs args)
				{
					done.Add(args.Completed + " " + args.CompressedFileName);
					if (args.CompressedFileName == "a.txt")
						args.ExtractedFileName = Path.Combine(dest, "Moved", "a.txt");
				}));
				Assert.Equal(new object[] { "0 a.txt", @"1 Sub\b.txt" }, done.ToArray());
				Assert.Equal("b", File.ReadAllText(Path.Combine(dest, "Sub", "b.txt")));
				Assert.Equal("a", File.ReadAllText(Path.Combine(dest, "Moved", "a.txt")));
				cabinet.DeleteExtractedFiles(dest, true);
				Assert.Equal(new string[] { kept }, Directory.GetFileSystemEntries(dest));
			}
		}
	}
}
