// Missing host form of a ViewScape program: creates the Direct3D and DirectSound devices, runs the
// frame-move/render loop over its MainFrame, shows the splash screen, keeps the window modes and overscan
// margins, hosts the players' video controls, and routes keys, mouse and window messages into the frame
// and the input manager.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;
using RalnoVia.Commands;
using RalnoVia.Util;
using RalnoVia.ViewScape.Input;
using DirectSound = Microsoft.DirectX.DirectSound;

namespace RalnoVia.ViewScape.Widgets
{
	public class AppForm : Form
	{
		/// <summary>Puts a player's video control on the form (Data: PlayerControlArgs).</summary>
		public static readonly Command AddControlCommand = SingletonCommandManager.Instance.Register("AppForm.AddControlCommand");
		/// <summary>Takes a player's video control off the form (Data: PlayerControlArgs, null control: all).</summary>
		public static readonly Command RemoveControlCommand = SingletonCommandManager.Instance.Register("AppForm.RemoveControlCommand");

		private const int WM_SETCURSOR = 0x0020;
		private const int WM_DEVICECHANGE = 0x0219;
		private const int WM_APPCOMMAND = 0x0319;
		private const int DBT_DEVICEARRIVAL = 0x8000;
		private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

		private string _buildNumber;
		private string _versionNumber;
		private SplashScreen _splash;
		private string _helpFilePath;
		private Control _renderTarget;
		private Device _device;
		private DirectSound.Device _dsDevice;
		private MainFrame _mainFrame;
		private ArrayList _playerControls = new ArrayList();
		private bool _closed;

		private int _mouseTimeoutMs;
		private bool _mouseEnabled = true;
		private bool _mouseActive;
		private DateTime _lastMouseMove;

		private bool _windowed = true;
		private Size _storedSize;
		private Point _storedLocation;
		private bool _bordersOff;
		private int _adjustLeft, _adjustRight, _adjustTop, _adjustBottom;

		public AppForm(string appTitle, string build, string version, string loadingImage, string loadingBarImage, Rectangle loadingBarRect)
		{
			Text = appTitle;
			_buildNumber = build;
			_versionNumber = version;
			_splash = new SplashScreen(appTitle, loadingImage, loadingBarImage, loadingBarRect);

			BackColor = Color.Black;
			ClientSize = new Size(640, 480);
			KeyPreview = true;
			_storedSize = Size;
			_storedLocation = Location;

			_renderTarget = new RenderTarget();
			_renderTarget.MouseDown += new MouseEventHandler(RenderTarget_MouseDown);
			_renderTarget.MouseUp += new MouseEventHandler(RenderTarget_MouseUp);
			_renderTarget.MouseMove += new MouseEventHandler(RenderTarget_MouseMove);
			_renderTarget.MouseWheel += new MouseEventHandler(RenderTarget_MouseWheel);
			Controls.Add(_renderTarget);
			SetRenderTargetBounds();

			AddControlCommand.Execute += new CommandExecuteHandler(AddControl_Execute);
			RemoveControlCommand.Execute += new CommandExecuteHandler(RemoveControl_Execute);
		}

		#region Properties
		public string VersionNumber { get { return _versionNumber; } }
		public string BuildNumber { get { return _buildNumber; } }
		public SplashScreen Splash { get { return _splash; } }
		public string HelpFilePath { set { _helpFilePath = value; } }
		public Device D3Device { get { return _device; } }
		public DirectSound.Device DSDevice { get { return _dsDevice; } }

		/// <summary>The root window drawn by this form; the form follows its events.</summary>
		public MainFrame MainFrame
		{
			get { return _mainFrame; }
			set
			{
				if (_mainFrame != null)
				{
					_mainFrame.Exit -= new EventHandler(MainFrame_OnExit);
					_mainFrame.SetCursor -= new SetCursorEventHandler(MainFrame_SetCursor);
					_mainFrame.ShowCursor -= new EventHandler(MainFrame_ShowCursor);
					_mainFrame.ToggleFullScreen -= new EventHandler(MainFrame_ToggleFullScreen);
					_mainFrame.ActivateMouse -= new EventHandler(MainFrame_ActivateMouse);
					_mainFrame.DeactivateMouse -= new EventHandler(MainFrame_DeactivateMouse);
					_mainFrame.VideoActive -= new EventHandler(MainFrame_VideoActive);
				}
				_mainFrame = value;
				if (_mainFrame != null)
				{
					_mainFrame.Exit += new EventHandler(MainFrame_OnExit);
					_mainFrame.SetCursor += new SetCursorEventHandler(MainFrame_SetCursor);
					_mainFrame.ShowCursor += new EventHandler(MainFrame_ShowCursor);
					_mainFrame.ToggleFullScreen += new EventHandler(MainFrame_ToggleFullScreen);
					_mainFrame.ActivateMouse += new EventHandler(MainFrame_ActivateMouse);
					_mainFrame.DeactivateMouse += new EventHandler(MainFrame_DeactivateMouse);
					_mainFrame.VideoActive += new EventHandler(MainFrame_VideoActive);
				}
			}
		}

		public int MouseTimeoutMs
		{
			get { return _mouseTimeoutMs; }
			set { _mouseTimeoutMs = value; }
		}

		public bool MouseEnabled { set { _mouseEnabled = value; } }
		public bool Windowed { get { return _windowed; } }
		public Size StoredSize { get { return _storedSize; } }
		public Point StoredLocation { get { return _storedLocation; } }

		public bool BordersOff
		{
			get { return _bordersOff; }
			set
			{
				_bordersOff = value;
				if (_windowed)
					FormBorderStyle = _bordersOff ? FormBorderStyle.None : FormBorderStyle.Sizable;
			}
		}

		/// <summary>Overscan margins in pixels, applied by SetRenderTargetBounds.</summary>
		public int AdjustLeft { get { return _adjustLeft; } set { _adjustLeft = value; } }
		public int AdjustRight { get { return _adjustRight; } set { _adjustRight = value; } }
		public int AdjustTop { get { return _adjustTop; } set { _adjustTop = value; } }
		public int AdjustBottom { get { return _adjustBottom; } set { _adjustBottom = value; } }
		#endregion

		#region Graphics environment and loop
		/// <summary>Creates the Direct3D device on the render area and the DirectSound device; false on failure.</summary>
		public bool CreateGraphicsEnvironment()
		{
			try
			{
				_device = new Device(0, DeviceType.Hardware, _renderTarget, CreateFlags.SoftwareVertexProcessing, PresentParameters());
				_device.DeviceLost += new EventHandler(InvalidateDeviceObjects);
				_device.DeviceReset += new EventHandler(RestoreDeviceObjects);
				_device.Disposing += new EventHandler(DeleteDeviceObjects);

				_dsDevice = new DirectSound.Device();
				_dsDevice.SetCooperativeLevel(this, DirectSound.CooperativeLevel.Normal);

				InitializeDeviceObjects();
				RestoreDeviceObjects(this, EventArgs.Empty);
				return true;
			}
			catch (Exception e)
			{
				Logging.LogUnhandledException("AppForm.CreateGraphicsEnvironment", e);
				return false;
			}
		}

		/// <summary>Shows the form and moves and draws the frame until the form closes; then releases the devices.</summary>
		public void Run()
		{
			_splash.Hide();
			Show();
			Activate();
			_renderTarget.Focus();
			while (!_closed && !IsDisposed)
			{
				FrameMove();
				Render();
				Application.DoEvents();
				Thread.Sleep(15);
			}
			if (_device != null)
			{
				if (_mainFrame != null)
					InvalidateDeviceObjects(this, EventArgs.Empty);
				_device.Dispose();
				_device = null;
			}
			if (_dsDevice != null)
			{
				_dsDevice.Dispose();
				_dsDevice = null;
			}
		}

		private void FrameMove()
		{
			if (_mainFrame == null)
				return;
			_mainFrame.FrameMove(DateTime.Now);
			if (_mouseActive && _mouseTimeoutMs > 0 && (DateTime.Now - _lastMouseMove).TotalMilliseconds > _mouseTimeoutMs)
				DeactivateMouse();
		}

		private void Render()
		{
			if (_device == null || _mainFrame == null)
				return;
			BeforeRender();
			try
			{
				_device.Clear(ClearFlags.Target, Color.Black, 1.0f, 0);
				_device.BeginScene();
				_mainFrame.Render();
				_mainFrame.Render3D();
				_device.EndScene();
				MoviePanel movie = Controls.Count > 0 ? Controls[0] as MoviePanel : null;
				if (movie != null)
					_device.Present(movie);		// a player's video window lies over the render area: its HUD and dialogs show on it
				else
					_device.Present();
			}
			finally
			{
				AfterRender();
			}
		}

		protected void SplashProgress(int percent)
		{
			_splash.Progress = percent;
		}

		protected virtual void InitializeDeviceObjects()
		{
		}

		protected virtual void RestoreDeviceObjects(object sender, EventArgs e)
		{
		}

		protected virtual void InvalidateDeviceObjects(object sender, EventArgs e)
		{
		}

		protected virtual void DeleteDeviceObjects(object sender, EventArgs e)
		{
		}

		protected virtual void BeforeRender()
		{
		}

		protected virtual void AfterRender()
		{
		}

		private PresentParameters PresentParameters()
		{
			PresentParameters parameters = new PresentParameters();
			parameters.Windowed = true;
			parameters.SwapEffect = SwapEffect.Discard;
			parameters.BackBufferWidth = Math.Max(_renderTarget.ClientSize.Width, 1);
			parameters.BackBufferHeight = Math.Max(_renderTarget.ClientSize.Height, 1);
			return parameters;
		}
		#endregion

		#region Window modes and overscan
		public void SetWindowedMode(bool windowed)
		{
			if (windowed)
				SetWindowedMode();
			else
				SetFullScreenMode();
		}

		public void SetWindowedMode()
		{
			_windowed = true;
			WindowState = FormWindowState.Normal;
			FormBorderStyle = _bordersOff ? FormBorderStyle.None : FormBorderStyle.Sizable;
			Size = _storedSize;
			Location = _storedLocation;
		}

		public void SetFullScreenMode()
		{
			if (_windowed && WindowState == FormWindowState.Normal)
			{
				_storedSize = Size;
				_storedLocation = Location;
			}
			Size size = _storedSize;
			FormBorderStyle = FormBorderStyle.None;		// while windowed: the border's own resizing goes through
			_windowed = false;
			WindowState = FormWindowState.Maximized;
			_storedSize = size;
		}

		/// <summary>Full screen, a size or place given is the window's when it comes back (as Windows keeps it for a maximized window).</summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (_windowed)
			{
				base.SetBoundsCore(x, y, width, height, specified);
				return;
			}
			if ((specified & BoundsSpecified.Width) != 0)
				_storedSize.Width = width;
			if ((specified & BoundsSpecified.Height) != 0)
				_storedSize.Height = height;
			if ((specified & BoundsSpecified.X) != 0)
				_storedLocation.X = x;
			if ((specified & BoundsSpecified.Y) != 0)
				_storedLocation.Y = y;
		}

		public void SetMaximized()
		{
			WindowState = FormWindowState.Maximized;
		}

		public void SetMinimized()
		{
			WindowState = FormWindowState.Minimized;
		}

		/// <summary>Places the render area inside the overscan margins.</summary>
		public void SetRenderTargetBounds()
		{
			Rectangle client = ClientRectangle;
			_renderTarget.Bounds = new Rectangle(client.X + _adjustLeft, client.Y + _adjustTop,
				Math.Max(client.Width - _adjustLeft - _adjustRight, 1), Math.Max(client.Height - _adjustTop - _adjustBottom, 1));
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (_renderTarget == null)
				return;
			if (_windowed && WindowState == FormWindowState.Normal)
			{
				_storedSize = Size;
				_storedLocation = Location;
			}
			SetRenderTargetBounds();
			if (_device != null && _mainFrame != null && WindowState != FormWindowState.Minimized
				&& _renderTarget.ClientSize != new Size(_device.PresentationParameters.BackBufferWidth, _device.PresentationParameters.BackBufferHeight))
			{
				InvalidateDeviceObjects(this, EventArgs.Empty);
				_device.Reset(PresentParameters());
			}
		}
		#endregion

		#region Frame events
		protected virtual void MainFrame_OnExit(object sender, EventArgs e)
		{
			Close();
		}

		private void MainFrame_SetCursor(object sender, SetCursorEventArgs e)
		{
			_renderTarget.Cursor = e.Cursor;
		}

		private void MainFrame_ShowCursor(object sender, EventArgs e)
		{
			Cursor.Show();
		}

		private void MainFrame_ToggleFullScreen(object sender, EventArgs e)
		{
			SetWindowedMode(!_windowed);
		}

		private void MainFrame_ActivateMouse(object sender, EventArgs e)
		{
			ActivateMouse();
		}

		private void MainFrame_DeactivateMouse(object sender, EventArgs e)
		{
			DeactivateMouse();
		}

		/// <summary>Video plays: keep the display from sleeping.</summary>
		private void MainFrame_VideoActive(object sender, EventArgs e)
		{
			RalnoVia.Util.Helpers.Win32.SetThreadExecutionState(ExecutionState.ES_DISPLAY_REQUIRED | ExecutionState.ES_SYSTEM_REQUIRED);
		}

		/// <summary>The mouse moved: show the cursor and tell the frame (hot bar, HUDs).</summary>
		protected virtual void ActivateMouse()
		{
			_lastMouseMove = DateTime.Now;
			if (_mouseActive || !_mouseEnabled)
				return;
			_mouseActive = true;
			Cursor.Show();
			SendMessage(SSMsg.MouseActive);
		}

		/// <summary>The mouse was idle for MouseTimeoutMs: hide the cursor and tell the frame.</summary>
		private void DeactivateMouse()
		{
			if (!_mouseActive)
				return;
			_mouseActive = false;
			SendMessage(SSMsg.MouseInactive);
			Cursor.Hide();
		}

		private void SendMessage(SSMsg message)
		{
			if (_mainFrame == null)
				return;
			SSMsgEvent msg = new SSMsgEvent();
			msg.Message = message;
			_mainFrame.OnSSMsg(msg);
		}
		#endregion

		#region Player controls
		private void AddControl_Execute(object sender, CommandExecuteArgs args)
		{
			PlayerControlArgs control = args.Data as PlayerControlArgs;
			if (control == null)
				return;
			if (InvokeRequired)
			{
				BeginInvoke(new CommandExecuteHandler(AddControl_Execute), new object[] { sender, args });
				return;
			}
			if (control.TheControl == null)
			{
				RemoveControls(null);
				return;
			}
			if (control.FullScreen)
				control.TheControl.Bounds = _renderTarget.Bounds;
			if (!Controls.Contains(control.TheControl))
				Controls.Add(control.TheControl);
			control.TheControl.BringToFront();
			if (!_playerControls.Contains(control.TheControl))
				_playerControls.Add(control.TheControl);
		}

		private void RemoveControl_Execute(object sender, CommandExecuteArgs args)
		{
			PlayerControlArgs control = args.Data as PlayerControlArgs;
			if (control == null)
				return;
			if (InvokeRequired)
			{
				BeginInvoke(new CommandExecuteHandler(RemoveControl_Execute), new object[] { sender, args });
				return;
			}
			RemoveControls(control.TheControl);
		}

		private void RemoveControls(Control only)
		{
			foreach (Control control in (ArrayList)_playerControls.Clone())
			{
				if (only != null && control != only)
					continue;
				Controls.Remove(control);
				_playerControls.Remove(control);
				_renderTarget.Focus();		// the keys come back to the frame from a control that took them (a web page)
			}
		}
		#endregion

		#region Input
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (_mainFrame == null)
				return;
			SmartKeyEventArgs args = new SmartKeyEventArgs(e.KeyData);
			_mainFrame.OnKeyDown(this, args);
			if (args.ContinueProcessing)
				SingletonInputManager.Instance.TranslateKeyDown(args);
			e.Handled = args.Handled;
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (_mainFrame == null)
				return;
			SmartKeyEventArgs args = new SmartKeyEventArgs(e.KeyData);
			_mainFrame.OnKeyUp(this, args);
			if (args.ContinueProcessing)
				SingletonInputManager.Instance.TranslateKeyUp(args);
			e.Handled = args.Handled;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (_mainFrame == null)
				return;
			_mainFrame.OnKeyPress(this, e);
			if (!e.Handled)
				SingletonInputManager.Instance.TranslateKeyPress(e);
		}

		/// <summary>Mouse position on the render area, in back-buffer coordinates.</summary>
		private MouseEventArgs ToBackBuffer(MouseEventArgs e)
		{
			int x = e.X, y = e.Y;
			if (_device != null)
			{
				x = x * _device.PresentationParameters.BackBufferWidth / Math.Max(_renderTarget.ClientSize.Width, 1);
				y = y * _device.PresentationParameters.BackBufferHeight / Math.Max(_renderTarget.ClientSize.Height, 1);
			}
			return new MouseEventArgs(e.Button, e.Clicks, x, y, e.Delta);
		}

		private void RenderTarget_MouseDown(object sender, MouseEventArgs e)
		{
			ActivateMouse();
			if (_mainFrame != null)
				_mainFrame.OnMouseDown(this, ToBackBuffer(e));
		}

		private void RenderTarget_MouseUp(object sender, MouseEventArgs e)
		{
			ActivateMouse();
			if (_mainFrame != null)
				_mainFrame.OnMouseUp(this, ToBackBuffer(e));
		}

		private void RenderTarget_MouseMove(object sender, MouseEventArgs e)
		{
			ActivateMouse();
			if (_mainFrame != null)
				_mainFrame.OnMouseMove(this, ToBackBuffer(e));
		}

		private void RenderTarget_MouseWheel(object sender, MouseEventArgs e)
		{
			ActivateMouse();
			if (_mainFrame != null)
				_mainFrame.OnMouseWheel(this, ToBackBuffer(e));
		}

		/// <summary>Remote (Firefly, media keys), cursor and CD/DVD messages.</summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == InputMessage.Firefly || m.Msg == InputMessage.FireflyMini)
			{
				SingletonInputManager.Instance.TranslateMessage(ref m);
				return;
			}
			if (m.Msg == WM_APPCOMMAND && SingletonInputManager.Instance.TranslateCommandMessage(ref m))
			{
				m.Result = (IntPtr)1;
				return;
			}
			if (m.Msg == WM_SETCURSOR)
				SendMessage(SSMsg.SetCursor);
			if (m.Msg == WM_DEVICECHANGE && _mainFrame != null)
			{
				if ((int)m.WParam == DBT_DEVICEARRIVAL)
					_mainFrame.OnMediaInserted();
				else if ((int)m.WParam == DBT_DEVICEREMOVECOMPLETE)
					_mainFrame.OnMediaRemoved();
			}
			base.WndProc(ref m);
		}

		protected override void OnClosed(EventArgs e)
		{
			_closed = true;
			base.OnClosed(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_device != null)			// Run never ended: release the devices here
				{
					_device.Dispose();
					_device = null;
				}
				AddControlCommand.Execute -= new CommandExecuteHandler(AddControl_Execute);
				RemoveControlCommand.Execute -= new CommandExecuteHandler(RemoveControl_Execute);
				_splash.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>The area the device draws on; it takes every key, so arrows and Tab reach the frame.</summary>
		private class RenderTarget : Control
		{
			public RenderTarget()
			{
				SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque, true);
			}

			protected override bool IsInputKey(Keys keyData)
			{
				return true;
			}
		}
	}

	/// <summary>What the program says about itself.</summary>
	public sealed class About
	{
		private About() {}

		public static string CopyrightInfo = string.Empty;
	}

	/// <summary>The window shown while a ViewScape program loads: loading image, title, status and progress bar.</summary>
	public class SplashScreen : Form
	{
		private string _status = string.Empty;
		private int _progress;
		private Image _barImage;
		private Rectangle _barRect;

		public SplashScreen(string title, string loadingImage, string loadingBarImage, Rectangle loadingBarRect)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			BackColor = Color.Black;
			ForeColor = Color.White;
			ClientSize = new Size(400, 240);
			DoubleBuffered = true;
			if (File.Exists(loadingImage))
			{
				BackgroundImage = Image.FromFile(loadingImage);
				ClientSize = BackgroundImage.Size;
			}
			if (File.Exists(loadingBarImage))
				_barImage = Image.FromFile(loadingBarImage);
			_barRect = loadingBarRect;
		}

		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}

		public string Status
		{
			get { return _status; }
			set { _status = value; Invalidate(); }
		}

		public int Progress
		{
			get { return _progress; }
			set { _progress = Math.Max(0, Math.Min(100, value)); Invalidate(); Update(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle bar = new Rectangle(_barRect.X, _barRect.Y, _barRect.Width * _progress / 100, _barRect.Height);
			if (_barImage != null)
				e.Graphics.DrawImage(_barImage, bar, new Rectangle(0, 0, _barImage.Width * _progress / 100, _barImage.Height), GraphicsUnit.Pixel);
			else
				e.Graphics.FillRectangle(Brushes.SteelBlue, bar);
			TextRenderer.DrawText(e.Graphics, _status, Font, new Point(_barRect.X, _barRect.Bottom + 8), ForeColor);
		}
	}
}
