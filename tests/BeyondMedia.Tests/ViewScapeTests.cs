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
			SingletonFontManager.Instance.InitializeDeviceObjects(D3Device);
			SingletonSkinLayer.Instance.Initialize(Path.Combine(_skinsDir, "Plain.xml"), _skinsDir);
			MainFrame = new SkinFrame(this, Path.Combine(Path.Combine(_skinsDir, SingletonSkinLayer.Instance.ScreenPath), "MainFrame.xml"));
			MainFrame.InitializeDeviceObjects(D3Device);
		}

		protected override void RestoreDeviceObjects(object sender, EventArgs e)
		{
			SingletonFontManager.Instance.RestoreDeviceObjects(sender, e);
			MainFrame.Bounds = new Rectangle(0, 0, D3Device.PresentationParameters.BackBufferWidth, D3Device.PresentationParameters.BackBufferHeight);
		}

		protected override void DeleteDeviceObjects(object sender, EventArgs e)
		{
			SingletonTextureCache.Instance.DeleteDeviceObjects(sender, e);
			SingletonFontManager.Instance.DeleteDeviceObjects(sender, e);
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
				files.Write("Plain/Main.xaml", "<Window><TextWindow X=\"20\" Y=\"20\" Width=\"300\" Height=\"40\" Text=\"Hello\" FontSize=\"24\" Color=\"White\"/><Button ID=\"Play\" X=\"20\" Y=\"400\" Width=\"120\" Height=\"40\" Image=\"b.png\"/></Window>");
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

namespace BeyondMedia.Tests
{
	public class ViewScapeServicesTests
	{
		[Fact]
		public void SoundEffectsAndVolumeFollowTheirRules()
		{
			using (TestFiles files = new TestFiles())
			{
				files.Write(DefaultSoundList.Move, "RIFF");
				SoundCache sounds = SingletonSoundCache.Instance;
				sounds.Initialize(files.Dir);
				sounds.InitializeDeviceObjects(new Microsoft.DirectX.DirectSound.Device());

				Assert.True(sounds.PlaySound(DefaultSoundList.Move));
				Assert.False(sounds.PlaySound(DefaultSoundList.Jump));
				sounds.MuteSoundEffects = true;
				Assert.False(sounds.PlaySound(DefaultSoundList.Move));
				sounds.MuteSoundEffects = false;

				ArrayList heard = new ArrayList();
				SoundCache.VolumeEventHandler onChange = delegate(object s, VolumeEventArgs e) { heard.Add(e.Volume); };
				sounds.VolumeChanged += onChange;
				sounds.Volume = 150;
				sounds.Volume = 100;
				sounds.Volume = -5;
				sounds.VolumeChanged -= onChange;
				Assert.Equal(new object[] { 100, 0 }, heard.ToArray());
				sounds.DeleteDeviceObjects(this, EventArgs.Empty);
			}
		}

		[Fact]
		public void TextureCacheLoadsImagesReportsMissingOnesAndPrecachesBitmaps()
		{
			using (TestFiles files = new TestFiles())
			using (Control control = new Control())
			{
				using (Bitmap image = new Bitmap(30, 10))
					image.Save(Path.Combine(files.Dir, "logo.png"), ImageFormat.Png);
				string config = files.Write("Skin.xml", "<Skin><ScreenPath Path=\".\"/><Image Id=\"logo\" Path=\"logo.png\"/><Image Id=\"gone\" Path=\"gone.png\"/></Skin>");
				PresentParameters parameters = new PresentParameters();
				parameters.BackBufferWidth = 64;
				parameters.BackBufferHeight = 64;
				Device device = new Device(0, DeviceType.Hardware, control, CreateFlags.SoftwareVertexProcessing, parameters);
				SingletonTextureCache.Instance.Initialize();
				SingletonTextureCache.Instance.InitializeDeviceObjects(device);
				SkinLayer skin = new SkinLayer();
				skin.Initialize(config, files.Dir);
				SingletonTextureCache.Instance.Precache("drawn", new Bitmap(8, 4));
				try
				{
					SSTexture logo, gone, drawn;
					Assert.Equal(CacheStatus.NotFound, skin.Get("gone", files.Dir, out gone));
					DateTime until = DateTime.Now.AddSeconds(10);
					while (skin.Get("logo", files.Dir, out logo) != CacheStatus.Found && DateTime.Now < until)
						System.Threading.Thread.Sleep(20);
					Assert.Equal(30, logo.Width);
					Assert.False(logo.NotFound);
					while (!SingletonTextureCache.Instance.IsCached("drawn") && DateTime.Now < until)	// a Get before that would queue "drawn" as a file name
						System.Threading.Thread.Sleep(20);
					Assert.True(SingletonTextureCache.Instance.Get("drawn", out drawn));
					Assert.Equal(8, drawn.Width);
				}
				finally
				{
					SingletonTextureCache.Instance.DeleteDeviceObjects(this, EventArgs.Empty);
				}
			}
		}
	}

	public class ViewScapeRulesTests
	{
		[Fact]
		public void RelativeBoundsScaleFromThe640x480Base()
		{
			Window root = new Window();
			root.Bounds = new Rectangle(0, 0, 1280, 960);
			Window child = new Window();
			child.X = 20;
			child.Y = 400;
			child.Width = 120;
			child.Height = 40;
			root.Add(child);
			Assert.Equal(new Rectangle(40, 800, 240, 80), child.Bounds);
			root.Bounds = new Rectangle(0, 0, 320, 240);
			Assert.Equal(new Rectangle(10, 200, 60, 20), child.Bounds);
		}

		[Fact]
		public void BindingsOfTheCurrentContextWinAndTheEmptyContextIsTheFallback()
		{
			using (TestFiles files = new TestFiles())
			{
				SingletonInputManager.Instance.Initialize(files.Write("InputBindings.xml", "<InputBindings>"
					+ "<InputBindingContext Name=\"\"><KeyBinding Keys=\"Escape\" Command=\"Test.Fallback\"/><KeyBinding Keys=\"Return\" Command=\"Test.Fallback\"/></InputBindingContext>"
					+ "<InputBindingContext Name=\"Music\"><KeyBinding Keys=\"Return\" Command=\"Test.Music\"/></InputBindingContext></InputBindings>"));
				ArrayList fired = new ArrayList();
				SingletonCommandManager.Instance.Register("Test.Fallback").Execute += delegate { fired.Add("fallback"); };
				SingletonCommandManager.Instance.Register("Test.Music").Execute += delegate { fired.Add("music"); };

				SingletonInputManager.Instance.CurrentContext = "Music";
				Assert.True(SingletonInputManager.Instance.TranslateKeyDown(new KeyEventArgs(Keys.Return)));
				Assert.True(SingletonInputManager.Instance.TranslateKeyDown(new KeyEventArgs(Keys.Escape)));
				Assert.False(SingletonInputManager.Instance.TranslateKeyDown(new KeyEventArgs(Keys.F5)));
				SingletonInputManager.Instance.CurrentContext = "";
				Assert.True(SingletonInputManager.Instance.TranslateKeyDown(new KeyEventArgs(Keys.Return)));
				Assert.Equal(new object[] { "music", "fallback", "fallback" }, fired.ToArray());
			}
		}

		[Fact]
		public void AScreenWhoseSkinFileIsMissingFailsToLoadAndSaysSo()
		{
			using (TestFiles files = new TestFiles())
			{
				RalnoVia.Logging.Initialize(files.Dir, "TestLog", "Tests", "1.0", "1", "TestLogMutex");
				TestScreen screen = new TestScreen();
				screen.BaseUri = files.Dir;
				screen.SkinFilePath = "Missing.xaml";
				Assert.ThrowsAny<IOException>(() => screen.Load());
				Assert.False(screen.IsLoaded);
				Assert.Contains("TestScreen.InitializeSkin failed", File.ReadAllText(Path.Combine(files.Dir, "TestLog.log")));
			}
		}
	}
}
