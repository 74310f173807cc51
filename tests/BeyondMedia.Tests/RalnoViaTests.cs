using System;
using System.Collections;
using System.IO;
using RalnoVia;
using RalnoVia.Action;
using RalnoVia.Commands;
using RalnoVia.Configuration;
using RalnoVia.Menus;
using RalnoVia.Serialization;
using RalnoVia.Util;
using Xunit;

namespace BeyondMedia.Tests
{
	public class MenusTests
	{
		const string MenusXml = @"<Menus xmlns=""http://www.ralnovia.com/2004/05/xaml"">
  <Menu Id=""MainMenu"">
    <MenuItem Id=""Music"" Label=""My Music"" Command=""Test.{0}"" />
    <MenuItem Id=""Hidden"" Visible=""false"" />
  </Menu>
</Menus>";

		[Fact]
		public void LoadsMenusReloadsThemAndFiresTheItemsCommand()
		{
			using (TestFiles files = new TestFiles())
			{
				string path = files.Write("Menus.xml", string.Format(MenusXml, "First"));
				MenuManager manager = SingletonMenuManager.Instance;
				manager.Initialize(path);

				Menu main = manager.Menus.FindMenu("MainMenu");
				Assert.Equal(2, main.Count);
				Assert.Equal("My Music", main["Music"].Label);
				Assert.False(main["Hidden"].Visible);

				object fired = null;
				SingletonCommandManager.Instance.Register("Test.First").Execute += delegate(object s, CommandExecuteArgs e) { fired = s; };
				main["Music"].Action.Execute();
				Assert.Same(SingletonCommandManager.Instance.Register("Test.First"), fired);

				files.Write("Menus.xml", string.Format(MenusXml, "Second"));
				Menu reloaded = null;
				manager.AddReloadHandler("MainMenu", delegate(string id, Menu menu) { reloaded = menu; });
				manager.Reload("MainMenu");
				Assert.NotNull(reloaded);
				Assert.Same(SingletonCommandManager.Instance.Register("Test.Second"), reloaded["Music"].Command);
			}
		}

		[MenuItemType(typeof(ItemWidget))]
		class ListWidget : IAddChild, IObjectFactory
		{
			public ArrayList Items = new ArrayList();
			public void AddChild(object child) { Items.Add(child); }
			public void AddText(string text) { }
			public object CreateObject(Type type) { return null; }
		}

		class ItemWidget : IMenuItem
		{
			public MenuItem MenuItem { get; set; }
		}

		class NeverReady : IAction
		{
			public void Execute() { }
			public ActionState State { get { return ActionState.Disabled; } }
		}

		[Fact]
		public void LoadMenuListsVisibleItemsWhoseActionIsReady()
		{
			Menu menu = new Menu();
			MenuItem ready = new MenuItem();
			ready.Command = SingletonCommandManager.Instance.Register("Test.Ready");
			MenuItem hidden = new MenuItem();
			hidden.Visible = false;
			MenuItem disabled = new MenuItem();
			disabled.Action = new NeverReady();
			menu.AddItem(ready);
			menu.AddItem(hidden);
			menu.AddItem(disabled);

			ListWidget list = new ListWidget();
			new MenuManager().LoadMenu(menu, list);

			Assert.Single(list.Items);
			Assert.Same(ready, ((ItemWidget)list.Items[0]).MenuItem);
		}
	}

	public class ConfigTests
	{
		const string TemplateXml = @"<ConfigTemplate xmlns=""http://www.ralnovia.com/2004/05/xaml"">
  <Setting Name=""Volume"" Default=""5"" />
</ConfigTemplate>";

		[Fact]
		public void SettingsRoundTripThroughTheirFile()
		{
			using (TestFiles files = new TestFiles())
			{
				string settings = Path.Combine(files.Dir, "Settings.xml");
				string template = files.Write("Configuration.xml", TemplateXml);
				Config config = new Config();
				config.Initialize(settings, template);

				int volume;
				Assert.True(config.GetPropertyAsInt("Volume", out volume));
				Assert.Equal(5, volume);

				config.SetProperty("Volume", "7");
				config.SetProperty("Muted", true);
				config.AddPropertyArray("MusicDirectories").Values.Add("/music");
				config.Save();

				Config again = new Config();
				again.Initialize(settings, template);
				bool muted;
				PropertyArray dirs;
				Assert.True(again.GetPropertyAsInt("Volume", out volume));
				Assert.Equal(7, volume);
				Assert.True(again.GetPropertyAsBool("Muted", out muted) && muted);
				Assert.True(again.GetPropertyArray("MusicDirectories", out dirs));
				Assert.Equal(new object[] { "/music" }, dirs.Values.ToArray());

				string missing;
				Assert.False(again.GetPropertyAsString("NoSuchKey", out missing));
				Assert.Null(missing);
			}
		}

		[Fact]
		public void ChangingASettingRunsItsUpdateHandlers()
		{
			using (TestFiles files = new TestFiles())
			{
				Config config = new Config();
				config.Initialize(Path.Combine(files.Dir, "Settings.xml"), files.Write("Configuration.xml", TemplateXml));
				int changes = 0;
				config.GetSettingInfo("Volume").Changed += delegate { changes++; };
				config.SetProperty("Volume", "9");
				config.SetProperty("Other", "1");
				Assert.Equal(1, changes);
			}
		}
	}

	public class ParserTests
	{
		[Fact]
		public void CommandLinePairsKeepQuotedValues()
		{
			Hashtable pairs = CommandLineParser.GetCommandLinePairs("-playaudio \"a b.mp3\" /mode fs");
			Assert.Equal(2, pairs.Count);
			Assert.Equal("a b.mp3", pairs["playaudio"]);
			Assert.Equal("fs", pairs["mode"]);
		}

		[Fact]
		public void MalformedXmlIsLoggedAndGivesNull()
		{
			using (TestFiles files = new TestFiles())
			{
				Logging.Initialize(files.Dir, "TestLog", "Tests", "1.0", "1", "TestLogMutex");
				string path = files.Write("Broken.xml", "<Menus xmlns=\"http://www.ralnovia.com/2004/05/xaml\"><Menu>");

				Assert.Null(Parser.LoadFile(path));

				string log = string.Join("\n", Array.ConvertAll(Directory.GetFiles(files.Dir, "TestLog*"), File.ReadAllText));
				Assert.Contains("Broken.xml", log);
			}
		}

		[Fact]
		public void AttachedPropertiesAnswerTheirDefaultUntilSet()
		{
			DependencyProperty first = DependencyProperty.RegisterAttached("Rank", typeof(int), typeof(ParserTests), 3);
			Assert.Same(first, DependencyProperty.RegisterAttached("Rank", typeof(int), typeof(ParserTests)));
			Assert.Same(first, DependencyProperty.FromName("Rank", typeof(ParserTests)));

			DependencyObject target = new DependencyObject();
			Assert.Equal(3, (int)target.GetValue(first));
			target.SetValue(first, 4);
			Assert.Equal(4, (int)target.GetValue(first));
		}
	}
}
