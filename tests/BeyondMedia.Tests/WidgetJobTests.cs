using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using RalnoVia.Serialization;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Xunit;
using GridItem = RalnoVia.ViewScape.Widgets.GridItem;
using TextFormatFlags = RalnoVia.ViewScape.Widgets.TextFormatFlags;
using VScrollBar = RalnoVia.ViewScape.Widgets.VScrollBar;

namespace BeyondMedia.Tests
{
	/// <summary>The widget jobs, each driven through keys and read back from the widgets' own members and events.</summary>
	public class WidgetJobTests
	{
		static Window Root(Window widget)
		{
			Window root = new Window { Bounds = new Rectangle(0, 0, 640, 480) };
			root.Add(widget);
			widget.Focus();
			return root;
		}

		static void Key(Window widget, params Keys[] keys)
		{
			foreach (Keys key in keys)
				widget.OnKeyDown(widget, new KeyEventArgs(key));
		}

		static string Names(IBrowseView view)
		{
			StringBuilder names = new StringBuilder();
			for (int i = 0; i < view.Count; i++)
				names.Append(names.Length > 0 ? "|" : "").Append(view.GetFileItem(i).DisplayName);
			return names.ToString();
		}

		static ArrayList Texts(BaseList list)
		{
			ArrayList texts = new ArrayList();
			foreach (TextListItem item in list.Items)
				texts.Add(item.Text);
			return texts;
		}

		[Fact]
		public void FileBrowserListsRootFoldersEntersOneAndGoesBackUp()
		{
			using (TestFiles files = new TestFiles())
			{
				Directory.CreateDirectory(Path.Combine(files.Dir, "Music/Album"));
				Directory.CreateDirectory(Path.Combine(files.Dir, "Photos"));
				foreach (string name in new string[] { "Music/Album/a.mp3", "Music/b.mp3", "Music/notes.doc" })
					files.Write(name, "");
				files.Write("Defaults.xaml", "<SkinDefaults><FileBrowser/></SkinDefaults>");
				SingletonSkinLayer.Instance.IncludeDefaults(Path.Combine(files.Dir, "Defaults.xaml"));
				SingletonConfig.Instance.SetPropertyArray("TestDirectories", new ArrayList(new string[] { Path.Combine(files.Dir, "Music"), Path.Combine(files.Dir, "Photos") }));
				try
				{
					FileBrowser browser = new FileBrowser("TestDirectories");
					Window root = Root(browser);
					Parser.LoadXml(new MemoryStream(Encoding.UTF8.GetBytes("<FileBrowser><FileList X=\"0\" Y=\"0\" Width=\"640\" Height=\"400\"/></FileBrowser>")), browser);
					((IAddChild)browser).AddText(".mp3");
					ArrayList navigated = new ArrayList();
					browser.DirectoryNavigated += delegate(object s, BrowseEventArgs e) { navigated.Add(e.Item.DisplayName); };
					IBrowseView view = browser.CurrentBrowser;
					Assert.Equal("Music|Photos", Names(view));
					Key(browser, Keys.Return);
					Assert.Equal("My Computer|Album|b.mp3", Names(view));
					Key(browser, Keys.Down, Keys.Return);
					Assert.Equal(Path.Combine(files.Dir, "Music/Album"), browser.CurrentDirectory.FullName);
					Assert.Equal("Music|a.mp3", Names(view));
					Key(browser, Keys.Escape);
					Assert.Equal("My Computer|Album|b.mp3", Names(view));
					Assert.Equal("Album", view.CurrentItem.DisplayName);
					Key(browser, Keys.Escape);
					Assert.Null(browser.CurrentDirectory);
					Assert.Equal("Music|Photos", Names(view));
					Assert.Equal(new object[] { "Music", "Album" }, navigated.ToArray());
					root.DeleteDeviceObjects(this, EventArgs.Empty);

					// the only root folder, gone by the time the browser shows it (its drive taken out): the browser stays at the roots
					SingletonConfig.Instance.SetPropertyArray("TestDirectories", new ArrayList(new string[] { Path.Combine(files.Dir, "Music") }));
					browser = new FileBrowser("TestDirectories");
					root = Root(browser);
					Directory.Delete(Path.Combine(files.Dir, "Music"), true);
					Parser.LoadXml(new MemoryStream(Encoding.UTF8.GetBytes("<FileBrowser><FileList X=\"0\" Y=\"0\" Width=\"640\" Height=\"400\"/></FileBrowser>")), browser);
					Assert.Null(browser.CurrentDirectory);
					root.DeleteDeviceObjects(this, EventArgs.Empty);
				}
				finally
				{
					SingletonConfig.Instance.Remove("TestDirectories");
					SingletonSkinLayer.Instance.Dispose();
				}
			}
		}

		[Fact]
		public void DirectoryNavigatorListsDrivesEntersAFolderAndGoesBackUp()
		{
			using (TestFiles files = new TestFiles())
			{
				Directory.CreateDirectory(Path.Combine(files.Dir, "Music/Rock"));
				Directory.CreateDirectory(Path.Combine(files.Dir, "Photos"));
				DirectoryBrowser browser = new DirectoryBrowser();
				Window root = Root(browser);
				DirectoryNavigator navigator = browser.Navigator;
				int chosen = 0;
				browser.DirectorySelected += delegate { chosen++; };
				navigator.BrowseDirectory((string)null);
				Assert.Contains("/", Texts(navigator).ToArray());
				navigator.BrowseDirectory(files.Dir);
				ArrayList names = Texts(navigator);
				Assert.Equal(4, names.Count);
				Assert.True(names.IndexOf("Photos") >= 2 && names.IndexOf("Music") >= 2);
				for (int i = names.IndexOf("Music"); i > 0; i--)
					Key(browser, Keys.Down);
				Key(browser, Keys.Return);
				Assert.Equal(Path.Combine(files.Dir, "Music"), navigator.BrowsingDirectory);
				Assert.Equal(new object[] { "", "", "Rock" }, Texts(navigator).ToArray());
				Key(browser, Keys.Back);
				Assert.Equal(files.Dir, navigator.BrowsingDirectory);
				Assert.Equal(Path.Combine(files.Dir, "Music"), browser.SelectedDirectory);
				for (int i = names.IndexOf("Music"); i > 1; i--)
					Key(browser, Keys.Up);
				Key(browser, Keys.Return);
				Assert.Equal(1, chosen);
				Assert.Equal(files.Dir, browser.SelectedDirectory);
				root.DeleteDeviceObjects(this, EventArgs.Empty);
			}
		}

		[Fact]
		public void DirectorySelectorInCheckModeChecksAndUnchecksFolders()
		{
			DirectorySelector selector = new DirectorySelector { Mode = DirectorySelectorMode.Select, DoneText = "Done", SelectAllText = "All" };
			Window root = Root(selector);
			selector.Directories = new ArrayList(new string[] { "/music", "/photos" });
			int done = 0;
			selector.DirectoriesSelected += delegate { done++; };
			Key(selector, Keys.Down, Keys.Down, Keys.Return);
			Assert.Equal(new object[] { "/music" }, selector.SelectedDirectories.ToArray());
			Key(selector, Keys.Down, Keys.Return);
			Assert.Equal(new object[] { "/music", "/photos" }, selector.SelectedDirectories.ToArray());
			Key(selector, Keys.Up, Keys.Return);
			Assert.Equal(new object[] { "/photos" }, selector.SelectedDirectories.ToArray());
			Key(selector, Keys.Up, Keys.Return);
			Assert.Equal(new object[] { "/music", "/photos" }, selector.SelectedDirectories.ToArray());
			Key(selector, Keys.Return);
			Assert.Empty(selector.SelectedDirectories);
			Key(selector, Keys.Up, Keys.Return);
			Assert.Equal(1, done);
			selector.Mode = DirectorySelectorMode.View;
			Assert.Empty(selector.SelectedDirectories);
			root.DeleteDeviceObjects(this, EventArgs.Empty);
		}

		static void Click(Window root, Window target)
		{
			Point center = target.PointToScreen(new Point(target.Bounds.Width / 2, target.Bounds.Height / 2));
			root.OnMouseMove(root, new MouseEventArgs(MouseButtons.None, 0, center.X, center.Y, 0));
			root.OnMouseDown(root, new MouseEventArgs(MouseButtons.Left, 1, center.X, center.Y, 0));
			root.OnMouseUp(root, new MouseEventArgs(MouseButtons.Left, 1, center.X, center.Y, 0));
		}

		[Fact]
		public void MenuBoxShowsItsMessageAndChoicesAndReportsTheChosenOne()
		{
			MenuBox box = new MenuBox { TopPad = 0.1, BottomPad = 0.1, MessageBoxHeightPercent = 0.25, Width = 640, Height = 480 };
			box.Message = "Remove the folder?";
			box.AddMenuItem("Yes");
			box.AddMenuItem("No");
			Window root = Root(box);
			ArrayList heard = new ArrayList();
			box.Executed += delegate(object s, MenuBoxEventArgs e) { heard.Add(e.ID); };
			box.Canceled += delegate(object s, MenuBoxEventArgs e) { heard.Add(e.ID); };
			root.FrameMove(DateTime.Now);
			Assert.Equal(new Rectangle(0, 48, 640, 96), box.MessageBox.Bounds);
			Assert.Equal(box.MessageBox.Bounds.Bottom, box.List.Bounds.Top);
			Key(box, Keys.Down, Keys.Return, Keys.Up, Keys.Return);
			Click(root, (Window)box.List.Items[1]);
			Key(box, Keys.Escape);
			Assert.Equal(new object[] { 1, 0, 1, -1 }, heard.ToArray());
			root.DeleteDeviceObjects(this, EventArgs.Empty);
		}

		[Fact]
		public void ProgressDialogShowsProgressAndRaisesCancel()
		{
			ProgressDialog dialog = new ProgressDialog { Width = 320, Height = 200 };
			Window root = Root(dialog);
			int cancels = 0;
			dialog.Cancel += delegate { cancels++; };
			dialog.ProgressBar.Maximum = 200;
			dialog.ProgressBar.Value = 50;
			root.FrameMove(DateTime.Now);
			Assert.Equal("25%", dialog.ProgressBar.PercentTextObject.Text);
			Assert.Equal(dialog.ProgressBar.BackgroundWindow.Bounds.Width / 4, dialog.ProgressBar.ForegroundWindow.Bounds.Width);
			Key(dialog, Keys.Escape);
			Click(root, dialog.CancelButton);
			Assert.Equal(2, cancels);
			root.DeleteDeviceObjects(this, EventArgs.Empty);
		}

		[Fact]
		public void GridMovesByRowAndColumnAndScrollsToTheSelection()
		{
			Grid grid = new Grid { HorizontalItems = 3, VerticalItems = 2, Width = 640, Height = 480 };
			for (int i = 0; i < 9; i++)
				grid.AddItem(new GridItem());
			Window root = Root(grid);
			ArrayList executed = new ArrayList();
			grid.Executed += delegate(object s, GridEventArgs e) { executed.Add(e.Selected); };
			VScrollBar bar = null;
			foreach (Window child in grid)
				if (child is VScrollBar)
					bar = (VScrollBar)child;
			root.FrameMove(DateTime.Now.AddSeconds(1));
			Key(grid, Keys.Right, Keys.Right, Keys.Right);
			Assert.Equal(3, grid.SelectedIndex);
			Key(grid, Keys.Down);
			Assert.Equal(6, grid.SelectedIndex);
			Assert.Equal(3, grid.FirstIndex);
			Assert.True(bar.Visible);
			Assert.Equal(2, bar.Maximum);
			Assert.Equal(2, bar.Value);
			Key(grid, Keys.Down, Keys.Left, Keys.Up, Keys.Up);
			Assert.Equal(2, grid.SelectedIndex);
			Assert.Equal(0, grid.FirstIndex);
			Key(grid, Keys.Return);
			root.FrameMove(DateTime.Now.AddSeconds(2));
			Click(root, grid.GetItem(4));
			Assert.Equal(4, grid.SelectedIndex);
			Assert.Equal(new object[] { 2, 4 }, executed.ToArray());
			for (int i = 0; i < 12; i++)
				grid.AddItem(new GridItem());
			grid.SelectedIndex = 18;
			Key(grid, Keys.Up, Keys.PageUp);
			Assert.Equal(9, grid.SelectedIndex);
			Assert.Equal(9, grid.FirstIndex);
			root.DeleteDeviceObjects(this, EventArgs.Empty);
		}

		static int LitRows(Control control, Rectangle area)
		{
			int rows = 0;
			Bitmap shot = new Bitmap(640, 480);
			control.DrawToBitmap(shot, new Rectangle(0, 0, 640, 480));
			for (int y = area.Top; y < area.Bottom; y++)
				for (int x = area.Left; x < area.Right; x++)
					if (shot.GetPixel(x, y).R > 128) { rows++; break; }
			return rows;
		}

		[Fact]
		public void TextPaneWrapsLongTextAndScrollsThroughIt()
		{
			using (Control control = new Control())
			{
				control.Size = new Size(640, 480);
				Device device = new Device(0, DeviceType.Hardware, control, CreateFlags.SoftwareVertexProcessing, new PresentParameters { BackBufferWidth = 640, BackBufferHeight = 480 });
				TextPane pane = new TextPane { X = 20, Y = 20, Width = 300, Height = 100, FontSize = 20, Color = Color.White };
				pane.FormatFlags = TextFormatFlags.Top | TextFormatFlags.Left | TextFormatFlags.Multiline;
				pane.ScrollBar.LargeChange = 40;
				Window root = Root(pane);
				root.InitializeDeviceObjects(device);
				SingletonFontManager.Instance.InitializeDeviceObjects(device);
				SingletonFontManager.Instance.RestoreDeviceObjects(this, EventArgs.Empty);
				try
				{
					TextPane.Indent indent = new TextPane.Indent { Pixels = 150 };
					indent.AddText("Indented");
					pane.AddItem(indent);
					root.Render();
					Assert.Equal(0, LitRows(control, new Rectangle(20, 20, 150, 100)));
					Assert.InRange(LitRows(control, new Rectangle(170, 20, 150, 100)), 5, 20);
					pane.Clear();
					pane.AddItem("A short line.");
					root.Render();
					Assert.False(pane.ScrollBar.Visible);
					Assert.InRange(LitRows(control, new Rectangle(20, 20, 300, 100)), 5, 20);
					pane.AddItem(new TextPane.Break()).AddItem(new StringBuilder().Insert(0, "This paragraph goes on and on, far longer than the pane is wide. ", 6).ToString());
					root.Render();
					root.Render();
					Assert.True(pane.ScrollBar.Visible);
					Assert.InRange(pane.ScrollBar.Maximum, 100, 300);
					Assert.InRange(LitRows(control, new Rectangle(20, 20, 300, 100)), 50, 100);
					Assert.Equal(0, LitRows(control, new Rectangle(20, 120, 300, 360)));
					Key(pane, Keys.Down, Keys.Down);
					Assert.Equal(-80, pane.CurrentScrollOffset);
					for (int i = 0; i < 10; i++)
						Key(pane, Keys.Down);
					root.Render();
					Assert.Equal(-pane.ScrollBar.Maximum, pane.CurrentScrollOffset);
				}
				finally
				{
					SingletonFontManager.Instance.DeleteDeviceObjects(this, EventArgs.Empty);
					SingletonFontManager.Instance.Clear();
					root.DeleteDeviceObjects(this, EventArgs.Empty);
					device.Dispose();
				}
			}
		}

		[Fact]
		public void TextEntryTypesWithKeysAndItsKeyGridAndDeletes()
		{
			using (AppForm form = new AppForm("Test", "1", "1.0", "", "", Rectangle.Empty))
			{
				TestFrame frame = new TestFrame(form);
				form.MainFrame = frame;
				frame.Bounds = new Rectangle(0, 0, 640, 480);
				form.Show();
				TextEntry entry = new TextEntry { SelectionBox = new Window(), Width = 640, Height = 480 };
				frame.Add(entry);
				entry.Focus();
				ArrayList heard = new ArrayList();
				entry.Changed += delegate { heard.Add(entry.Text); };
				entry.Accept += delegate { heard.Add("accept"); };
				entry.Cancel += delegate { heard.Add("cancel"); };
				entry.OnKeyPress(entry, new KeyPressEventArgs('h'));
				entry.OnKeyPress(entry, new KeyPressEventArgs('i'));
				Assert.Equal("hi", entry.Text);
				Key(entry, Keys.Back);
				Assert.Equal("h", entry.Text);
				Key(entry, Keys.Up, Keys.Up, Keys.Up, Keys.Up, Keys.Return);
				DateTime until = DateTime.Now.AddSeconds(5);
				while (entry.Text == "h" && DateTime.Now < until)
					Application.DoEvents();
				Assert.Equal("he", entry.Text);
				entry.SelectKey(Keys.Enter); // as the weather screen does; the pointer over the shown form may have moved the selection
				Key(entry, Keys.Left, Keys.Down, Keys.Up, Keys.Right, Keys.Return, Keys.Escape, Keys.Back, Keys.Back, Keys.Back);
				Assert.Equal("", entry.Text);
				Assert.Equal(new object[] { "h", "hi", "h", "he", "accept", "cancel", "h", "" }, heard.ToArray());
				form.MainFrame = null;
				frame.DeleteDeviceObjects(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>A program frame holding the widget under test, as BMMainFrame holds its screens.</summary>
	public class TestFrame : MainFrame
	{
		public TestFrame(AppForm form) : base(form) { }
	}
}
