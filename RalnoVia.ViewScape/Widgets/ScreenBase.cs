using System;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using RalnoVia.Action;
using RalnoVia.Commands;
using RalnoVia.Serialization;
using RalnoVia.ViewScape.Input;
using RalnoVia.ViewScape.Services;


namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Represents the base UI for an abstract screen that can be navigated by a user.
	/// </summary>
	/// <remarks>
	/// 	<para>All advanced UI forms in RalnoVia can be controlled by the user, and are called "screens."
	/// 	The abstract ScreenBase class provides the common behaviour that AppForm expects
	/// 	of a screen.</para>
	/// 	<para>ScreenBase is inherently  fully skinnable, providing exact positioning and sizing; subclasses in the 
	/// 	core system or in extensions/plugins usually add negligible code beyond ScreenBase to provide
	/// 	other features.  In addition, ScreenBase loads its state from the skin file given
	/// 	in <see cref="SkinFilePath"/>.</para>
	/// 	<para>Plugins may also use the ScreenBase class as their starting point and focus 
	/// 	on content not design.  While most of the work is similar (ScreenBase and Window still 
	/// 	contain most of your code if you're putting together an advanced application), plugin
	/// 	screens often import skin information into their parent container screen.</para>
	/// 	<para>After you create your screen class, you should connect it to the RalnoVia
	/// 	interface as follows:</para>
	/// <code>YourScreenClass screen = new YourScreenClass();
	///	screen.ID = &quot;YourScreenID:FileToLoadForSkinAndInitialState.skin&quot;;
	///	ScreenManager.Instance.AddApplicationScreen (screen);</code>
	/// <para><see cref="ScreenManager"/> is the RalnoVia class that manages the application's
	/// screens.  The screen IDs given above must be globally unique to ensure the applications
	/// are kept separate.</para>
	/// 	<para>More about ScreenBase:
	/// 	<list type="bullet">
	///     		<item><description>
	/// 			 ScreenBase is the child window that Appform draws in the background (through
	/// 		its ScreenManager member).  AppForm can be thought of as the top-parent window 
	/// 		of everything in the UI.
	/// 		</description></item>
	///     		<item>
	///         		<description>while you probably want to respond to key press events in your
	/// 		code (by writing an OnKeyDown method for ScreenBase), next, you may want to look
	///			into the various remarks in the <see cref="Window"/>On... methods.
	///		For more ideas, check out the methods that control Activate/Deactivate</description>
	///     		</item>
	/// 		<item><description>
	///		Note that <see cref="ScreenBaseWidth"/> and <see cref="ScreenBaseHeight"/>, when
	///		set, replace the base dimensions used to scale the screen.</description></item>
	/// 	</list>
	/// 	</para>
	/// </remarks>
	public abstract class ScreenBase : AnimationWindow
	{
		public bool NavigatingForward
		{
			get { return _navigatingForward; }
			set { _navigatingForward = value; }
		}

		public virtual object ScreenArgs
		{
			get { return _screenArgs; }
			set { _screenArgs = value; }
		}

		public string SkinFilePath
		{
			get { return _skinFilePath; }
			set
			{
				try
				{
					this._skinFilePath = Path.Combine(this.BaseUri, value);
				}
				catch(Exception)
				{
					this._skinFilePath = null;
				}
			}
		}
		private string _skinFilePath;
		private object _screenArgs;
		private bool _navigatingForward;

		public virtual bool IsLoaded
		{
			get { return _loaded; }
		}

		public ScreenDefaultType ScreenDefault
		{
			get { return _defaultType; }
			set { _defaultType = value; }
		}

		#region Skinning

		public ScreenBase()
		{
			_screenBaseWidth = 0;
			_screenBaseHeight = 0;
			_navigatingForward = true;
		}

		public virtual void Load()
		{
			if(_loaded)
				return;
			this.InitializeSkin();
			_loaded = true;
		}

		protected virtual void InitializeSkin()
		{
			try
			{
				if(_skinFilePath != null && _skinFilePath != String.Empty)
				{
                    _screenBaseWidth = 0;
                    _screenBaseHeight = 0;
					Parser.LoadFile(_skinFilePath, this);
					AdjustBounds ();
				}
			}
			catch(Exception e)
			{
				Logging.WriteLog(this.GetType().Name + ".InitializeSkin failed (" + e + ")");
				throw e;
			}
		}

		///	<summary>
		///	Indicates the width that ScreenBase should use to enlarge small screens.
		///	</summary>
		public int ScreenBaseWidth
		{
			get { return _screenBaseWidth; }
			set { _screenBaseWidth = value; }
		}

		///	<summary>
		///	Indicates the height that ScreenBase should use to enlarge small screens.
		///	</summary>
		public int ScreenBaseHeight
		{
			get { return _screenBaseHeight; }
			set { _screenBaseHeight = value; }
		}

		public override void GetBaseDimensions(out int baseWidth, out int baseHeight)
		{
			base.GetBaseDimensions (out baseWidth, out baseHeight);
			if(_screenBaseWidth != 0)
				baseWidth = _screenBaseWidth;
			if(_screenBaseHeight != 0)
				baseHeight = _screenBaseHeight;
		}

		#endregion

		#region Core functionality

		public virtual void Activate()
		{
		}

		public virtual void Deactivate()
		{
		}

		#endregion
		#region Exit Event
		/// <summary>
		/// Represents an event that is raised when a ScreenBase object is exited.
		/// </summary>
		public event EventHandler Exit;

		/// <summary>
		/// Raises a <see cref="Exit"/> event; called when the user hits the exit button
		/// </summary>
		protected virtual void RaiseExitEvent()
		{
			if(Exit == null) return;
			Exit(this, EventArgs.Empty);
		}

		#endregion

		protected bool _loaded = false;
		private int _screenBaseWidth;
		private int _screenBaseHeight;
		private ScreenDefaultType _defaultType = ScreenDefaultType.None;
	}
}
