using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using RalnoVia.Commands;
using RalnoVia.Serialization;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BeyondMedia.Tests
{
	/// <summary>A screen for the test skins; it records the keys it gets.</summary>
	public class TestScreen : ScreenBase
	{
		public ArrayList KeysSeen = new ArrayList();

		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			KeysSeen.Add(e.KeyCode);
			base.OnKeyDown(sender, e);
		}
	}

	/// <summary>A program frame: loads its MainFrame XAML and shows its screen, as BMMainFrame does.</summary>
	public class SkinFrame : MainFrame
	{
		public TestScreen Screen;

		public SkinFrame(AppForm form, string file) : base(form)
		{
			Parser.LoadFile(file, this);
		}

		protected override void AddChildCore(object child)
		{
			Screen = child as TestScreen;
			if (Screen == null)
				return;
			Add(Screen);
			Screen.Load();
			Screen.Focus();
		}
	}

	/// <summary>A program form: sets up the caches and skin, then its frame, as BMMainForm does.</summary>
	public class SkinForm : AppForm
	{
		string _skinsDir;

		public SkinForm(string skinsDir) : base("Test", "1", "1.0", "", "", Rectangle.Empty)
		{
			_skinsDir = skinsDir;
		}

		public Control RenderArea { get { return Controls[0]; } }

		protected override void InitializeDeviceObjects()
		{
			SingletonTextureCache.Instance.Initialize();
			SingletonTextureCache.Instance.InitializeDeviceObjects(D3Device);
			SingletonSkinLayer.Instance.Initialize(Path.Combine(_skinsDir, "Plain.xml"), _skinsDir);
			MainFrame = new SkinFrame(this, Path.Combine(Path.Combine(_skinsDir, SingletonSkinLayer.Instance.ScreenPath), "MainFrame.xml"));
			MainFrame.InitializeDeviceObjects(D3Device);
		}

		protected override void RestoreDeviceObjects(object sender, EventArgs e)
		{
			MainFrame.Bounds = new Rectangle(0, 0, D3Device.PresentationParameters.BackBufferWidth, D3Device.PresentationParameters.BackBufferHeight);
		}

		protected override void DeleteDeviceObjects(object sender, EventArgs e)
		{
			SingletonTextureCache.Instance.DeleteDeviceObjects(sender, e);
		}

		public void Raise(Control target, string method, EventArgs args)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { args.GetType() }, null).Invoke(target, new object[] { args });
		}
	}

	public class AppFormTests
	{
		static void WritePng(string path, int width, int height, Color color)
		{
			using (Bitmap bitmap = new Bitmap(width, height))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(color);
				bitmap.Save(path, ImageFormat.Png);
			}
		}

		[Fact]
		public void SkinnedScreenIsDrawnAndTakesKeysAndClicks()
		{
			using (TestFiles files = new TestFiles())
			{
				files.Write("Plain.xml", "<Skin><ScreenPath Path=\"Plain\"/></Skin>");
				Directory.CreateDirectory(Path.Combine(files.Dir, "Plain"));
				files.Write("Plain/MainFrame.xml", "<?Mapping XmlNamespace=\"test\" ClrNamespace=\"BeyondMedia.Tests\" Assembly=\"BeyondMedia.Tests\"?>"
					+ "<Window xmlns:t=\"test\"><t:TestScreen ID=\"Main\" X=\"0\" Y=\"0\" Width=\"640\" Height=\"480\" SkinFilePath=\"Main.xaml\"/></Window>");
				files.Write("Plain/Main.xaml", "<Window><Button ID=\"Play\" X=\"20\" Y=\"400\" Width=\"120\" Height=\"40\" Image=\"b.png\"/></Window>");
				WritePng(Path.Combine(files.Dir, "Plain/b.png"), 60, 20, Color.Red);
				string bindings = files.Write("InputBindings.xml", "<InputBindings><InputBindingContext Name=\"\">"
					+ "<KeyBinding Keys=\"Escape\" Command=\"Navigation.Back\"/></InputBindingContext></InputBindings>");
				SingletonInputManager.Instance.Initialize(bindings);
				int backs = 0;
				CommandExecuteHandler onBack = delegate { backs++; };
				SingletonCommandManager.Instance.Register("Navigation.Back").Execute += onBack;

				using (SkinForm form = new SkinForm(files.Dir))
				{
					Assert.True(form.CreateGraphicsEnvironment());
					SkinFrame frame = (SkinFrame)form.MainFrame;
					RalnoVia.ViewScape.Widgets.Button button = null;
					foreach (Window child in frame.Screen)
						button = child as RalnoVia.ViewScape.Widgets.Button;
					int clicks = 0;
					button.Click += delegate { clicks++; };
					Bitmap shot = new Bitmap(640, 480);

					Timer timer = new Timer();
					timer.Interval = 1500;
					timer.Tick += delegate
					{
						timer.Stop();
						form.RenderArea.DrawToBitmap(shot, new Rectangle(0, 0, 640, 480));
						form.Raise(form, "OnKeyDown", new KeyEventArgs(Keys.Escape));
						Point center = new Point(80, 420);
						form.Raise(form.RenderArea, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, center.X, center.Y, 0));
						form.Raise(form.RenderArea, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, center.X, center.Y, 0));
						form.Raise(form.RenderArea, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, center.X, center.Y, 0));
						form.Close();
					};
					timer.Start();
					form.Run();
					SingletonCommandManager.Instance.Register("Navigation.Back").Execute -= onBack;

					shot.Save(Path.Combine(Path.GetTempPath(), "BeyondMedia-AppForm.png"), ImageFormat.Png);
					Assert.Equal(new Rectangle(20, 400, 120, 40), button.Bounds);
					Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(80, 420).ToArgb());
					Assert.Equal(Color.Black.ToArgb(), shot.GetPixel(300, 200).ToArgb());
					Assert.Contains(Keys.Escape, frame.Screen.KeysSeen.ToArray());
					Assert.Equal(1, backs);
					Assert.Equal(1, clicks);
				}
			}
		}
	}
}
