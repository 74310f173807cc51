using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;


namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Represents a RalnoVia progress dialog.
	/// </summary>
	/// <remarks>
	/// <para>ProgressDialog provides a skinnable progress dialog for applications.  It includes
	/// a progress bar (<see cref="Widgets.ProgressBar"/>), along with a message information 
	/// field <see cref="Widgets.TextWindow"/>. Usage in skins is straightforward:</para>
	/// <example>
	/// <code>&lt;Window Type="ProgressDialog"
	/// MessageBox="~MessageBox" 
	/// ProgressBar="~Progress" 
	/// CancelButton="~Cancel" 
	/// Position="*50%,*50%,0,0"
	/// Height="*20%"
	/// Width="*30%"
	/// /&gt;
	///	&lt;Window Type="TextWindow" ID="MessageBox" Anchors="Left,Right" Position="25,83,-50,40" Font="This Font" /&gt;
	///	&lt;Window Type="ProgressBar" ID="Progress" Anchors="Left,Right" Position="25,136,-50,10"&gt;
	///	&lt;BackgroundWindow&gt;
	///	&lt;Window Image="Foo.bmp" Color="0xff000000" /&gt;
	///	&lt;/BackgroundWindow&gt;
	///	&lt;ForegroundWindow&gt;
	///	&lt;Window Image="Foo.bmp" Color="0xff0080ff" /&gt;
	///	&lt;/ForegroundWindow&gt;
	///	&lt;/Window&gt;
	///	&lt;Window Type="Button" ID="Cancel" Text="Cancel" /&gt;</code></example>
	/// <para>Note that ProgressDialog emits a <b>Cancel</b> event next to its various key
	/// events (detailed in the reference notes for <see cref="Control.OnKeyDown"/>; handle 
	/// this event in your application class to handle these events as appropriate.</para>
	/// </remarks>
	public class ProgressDialog : AnimationWindow
	{
		/// <summary>
		/// Gets the skinnable message box window of the ProgressDialog.
		/// </summary>
		/// <remarks>
		/// This property is used to size the message window in a ProgressDialog.  Note that text 
		/// in the message box will always be centered horizontally and vertically; this should
		/// not be overridden.  See the remarks in the <see cref="ProgressBar(PR)"/> reference for a 
		/// skinning example.
		/// </remarks>
		[DefaultSkinnable]
		public TextWindow MessageBox
		{
			get { return _message; }
		}
		private TextWindow _message;

		/// <summary>
		/// Gets the skinnable progress bar window of the ProgressDialog.
		/// </summary>
		/// <remarks>
		/// This property is used to size the progress bar window in a ProgressDialog.  See the 
		/// remarks in the <see cref="ProgressBar(PR)"/> reference for a skinning example.
		/// </remarks>
		[DefaultSkinnable]
		public ProgressBar ProgressBar
		{
			get { return _progress; }
		}
		private ProgressBar _progress;

		/// <summary>
		/// Gets the skinnable cancel button of the ProgressDialog.
		/// </summary>
		/// <remarks>
		/// This property is used to size the cancel button window in a ProgressDialog.  See the 
		/// remarks in the <see cref="ProgressBar(PR)"/> reference for a skinning example.  Note
		/// that ProgressDialog emits a <b>Cancel</b> event next to its various key
		/// events (detailed in the reference notes for <see cref="Control.OnKeyDown"/>; handle 
		/// this event in your application class to handle these events as appropriate.
		/// </remarks>
		[DefaultSkinnable]
		public TextButton CancelButton
		{
			get { return _cancel; }
		}
		private TextButton _cancel;

		/// <summary>
		/// Gets or sets the text of the ProgressDialog's message box.
		/// </summary>
		/// <remarks>
		/// This message will appear in the <see cref="TextWindow"/> object of the ProgressDialog.
		/// Typically you will set this when the dialog first appears (and leave it unchanged until
		/// the dialog goes).
		/// </remarks>
		public string MessageText 
		{
			get { return _message.Text; }
			set { _message.Text = value; }
		}

		/// <summary>
		/// Sets keys that will cancel the progress dialog.
		/// </summary>
		/// <remarks>
		/// Note that by default, this property contains the following:  <i>Escape, Back, 
		/// Space, Enter, Enter.Return, Gamepad_Back, Gamepad_Start, Gamepad_A, Gamepad_B,
		/// Gamepad_C, and Gamepad_Dpad_Button_Push</i>.  They can also be added to or rebuilt
		/// at wish; assigning a value to this setting will <i>add</i> its parsed keys to
		/// the property, rather than overwriting it.  Follow the format described in
		/// <see cref="Enum.Parse"/> for Microsoft's Key enumeration to parse out your keys.
		/// </remarks>
		public string CancelKeys
		{
			set 
			{ 
				_cancelKeys = InputHelpers.ParseKeys(_cancelKeys, value);
			}
		}

		private ArrayList _cancelKeys = new ArrayList();

		/// <summary>
		/// Initializes a new instance of the ProgressDialog class.
		/// </summary>
		public ProgressDialog()
		{
			//Create graphical objects
			_message = new TextWindow();
			this.Add(_message);

			_progress = new ProgressBar();
			this.Add(_progress);

			_cancel = new TextButton();
			this.Add(_cancel);
			_cancel.Focus();

			_cancel.Text = "Cancel";
			_cancel.Click += new EventHandler(Cancel_Click);

			//Setup input
			_cancelKeys.AddRange(GlobalKeys.Cancel);

			if(typeof(ProgressDialog) == this.GetType())
				this.ApplyDefaults();
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			_message.Bounds = new Rectangle(width / 16, height * 3 / 10, width * 7 / 8, height / 3);
			_message.FontPixelSize = height / 9;
			_progress.Bounds = new Rectangle(width / 8, height * 7 / 10, width * 3 / 4, height / 10);
			_cancel.Bounds = new Rectangle(width * 3 / 4, height * 17 / 20, width / 5, height / 10);
			base.SetBoundsCore (x, y, width, height);
		}

		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown (sender, e);
			if(e.Handled)
				return;

			if(_cancelKeys.Contains(e.KeyData))
			{
				this.RaiseCancelEvent();
				e.Handled = true;
			}
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			this.RaiseCancelEvent();
		}

		#region Cancel Event
		/// <summary>
		/// Represents an event that is raised when a ProgressDialog object is cancelled.
		/// </summary>
		public event EventHandler Cancel;

		/// <summary>
		/// Raises a <see cref="Cancel"/> event; called when the user hits the cancel button
		/// </summary>
		protected virtual void RaiseCancelEvent()
		{
			if(Cancel == null) return;
			Cancel(this, EventArgs.Empty);
		}

		#endregion
	}
}
