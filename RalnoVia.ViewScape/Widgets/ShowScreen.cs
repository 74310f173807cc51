using System;
using RalnoVia.Action;
using RalnoVia.Commands;
using RalnoVia.Serialization;


namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// Action class dealing with displaying a screen.
	/// </summary>
	/// <remarks>
	/// <para>This action is used to go to a new IApplicationScreen object.  New IApplicationScreen 
	/// objects are generally managed with the <see cref="ScreenManager"/> class.</para>
	/// <para>The most common example of ShowScreen is displaying the main menu in the 
	/// Settings plugin:</para>
	/// <code>public ItemList GetScreen (IUIState parent)
	///{
	///	MenuItem item = new MenuItem(...);
	///	item.Action = new ShowScreen (this.PluginID);
	///	menu.Add(item);
	/// }</code>
	/// </remarks>
	public class ShowScreen : IAction
	{
		private string _screen;
		private object _screenArgs;

		/// <summary>
		/// Gets or sets the ID (or URI) of the screen to display.
		/// </summary>
		/// <remarks>
		/// <para>This refers to the ID of an IApplicationScreen object registered with the 
		/// ScreenManager.  Typical usage of this object for, say, a plugin is to do the following:</para>
		/// <code>ScreenManager.Instance.AddScreen(new MyScreen());</code>
		/// <para>This value can then be passed to this setter to redirect to that screen.</para>
		/// </remarks>
		public string Screen
		{
			get { return _screen; }
			set { _screen = value; }
		}

		/// <summary>
		/// Gets or sets the arguments sent to the screen upon its display.
		/// </summary>
		/// <remarks>
		/// This property can be set to any object; as the creator of the target of the action, you are
		/// free to establish whatever types of arguments you wish.  Your application can then receive the
		/// property in ScreenArgs of your class in IApplicationScreen.
		/// </remarks>
		public object ScreenArgs
		{
			get { return _screenArgs; }
			set { _screenArgs = value; }
		}

		/// <summary> 
		/// Constructs a new instance of the ShowScreen class. 
		/// </summary> 
		public ShowScreen()
		{
		}

		/// <summary> 
		/// Constructs a new instance of the ShowScreen class. 
		/// </summary> 
		///	<param name="screenID">Screen id (uri) that specifies the page to which to redirect the user.</param>
		public ShowScreen(string screenID)
		{
			_screen = screenID;
		}

		/// <summary> 
		/// Constructs a new instance of the ShowScreen class. 
		/// </summary> 
		///	<param name="screenID">Screen id (uri) that specifies the page to which to redirect the user.</param>
		///	<param name="args">Arguments to include in the request; will be included in 
		///	IApplicationScreen's ScreenArgs property upon its activation.</param>
		public ShowScreen(string screenID, object args)
		{
			_screen = screenID;
			_screenArgs = args;
		}

		/// <summary>
		/// Shows the specified screen.
		/// </summary>
		/// <remarks><para>The action code uses the Commands subsystem to notify the desired screen
		/// that it is time to activate.  Generally, you set the Screen and ScreenArgs
		/// properties before this; constructors often make those ideas even easier.  </para>
		/// </remarks>
		public virtual void Execute()
		{
			CommandExecuteArgs args = new CommandExecuteArgs(this);
			StandardCommands.Application.ShowScreen.Fire(args);
		}

		/// <summary>
		/// Determines if the action is allowed to execute, based upon  what screen was
		/// referenced.
		/// </summary>
		/// <remarks>
		/// <para>The scheme for determining the value of the action is fairly simple.  If
		/// no screen ID has been set, then this property returns ActionState.Disabled;
		/// otherwise it returns ActionState.NotStarted.</para>
		/// <para>Different sorts of actions present different State values, all of which
		/// are available:</para>
		/// <list type="table">
		///     <item>
		///         <term><b>ActionState.NotStarted</b></term>
		///         <description>The ShowScreen action has not yet been executed.</description>
		///     </item>
		///     <item>
		///         <term><b>ActionState.StartingUp</b></term>
		///         <description>The ShowScreen action has begun being executed, but has not yet
		///			completed redirecting the user to the target screen.</description>
		///     </item>
		///     <item>
		///         <term><b>ActionState.Running</b></term>
		///         <description>The ShowScreen action has completed redirecting the user to the
		///			target screen.</description>
		///     </item>
		///     <item>
		///         <term><b>ActionState.ShuttingDown</b></term>
		///         <description>The ShowScreen action has entered its cleanup stage.</description>
		///     </item>
		///     <item>
		///         <term><b>ActionState.Disabled</b></term>
		///         <description>No screen ID has been specified, so the action is
		///			inactive.</description>
		///     </item>
		///     <item>
		///         <term><b>ActionState.Finished</b></term>
		///         <description>The ShowScreen action has completed redirecting the user to the
		///			target screen.</description>
		///     </item>
		/// </list>
		/// </remarks>
		public virtual ActionState State
		{
			get
			{
				if(_screen == null || _screen == String.Empty)
					return ActionState.Disabled;
				return ActionState.NotStarted;
			}
		}
	}

	/// <summary>
	/// Deals with displaying a default screen.
	/// </summary>
	/// <remarks>
	/// <para>This action is used to go to a new IApplicationScreen object.  New IApplicationScreen 
	/// objects are generally managed with the <see cref="ScreenManager"/> class.</para>
	/// <para>To display a particular screen, such as the main menu or settings screens, you
	/// add to the menu as in the following (example is for settings):</para>
	/// <code>public ItemList GetScreen (IUIState parent)
	///{
	///	MenuItem item = new MenuItem(...);
	///	item.Action = new ShowDefaultScreen (ScreenDefaultType.Setup);
	///	menu.Add(item);
	/// }</code>
	/// </remarks>
	public class ShowDefaultScreen : IAction
	{
		/// <summary>
		/// Gets or sets the screen that will be redirected to.
		/// </summary>
		public ScreenDefaultType DefaultScreen
		{
			get { return _defaultScreen; }
			set { _defaultScreen = value; }
		}

		/// <summary>
		/// Gets or sets parameters sent to the screen upon its arrival (i.e. a
		/// channel).
		/// </summary>
		public object ScreenArgs
		{
			get { return _screenArgs; }
			set { _screenArgs = value; }
		}

		/// <summary> 
		/// Constructs a new instance of the ShowDefaultScreen class. 
		/// </summary> 
		public ShowDefaultScreen()
		{
		}

		/// <summary> 
		/// Constructs a new instance of the ShowDefaultScreen class. 
		/// </summary> 
		///	<param name="type">Default screen to which to redirect the user.</param>
		public ShowDefaultScreen(ScreenDefaultType type)
		{
			_defaultScreen = type;
		}

		/// <summary> 
		/// Constructs a new instance of the ShowDefaultScreen class. 
		/// </summary> 
		///	<param name="type">Default screen to which to redirect the user.</param>
		///	<param name="args">Arguments to include in the request; will be included in 
		///	IApplicationScreen's ScreenArgs property upon its activation.</param>
		public ShowDefaultScreen(ScreenDefaultType type, object args)
		{
			_defaultScreen = type;
			_screenArgs = args;
		}

		/// <summary>
		/// Shows the default screen.
		/// </summary>
		/// <remarks><para>The action code uses the Commands subsystem to notify the default 
		/// screen that it is time to activate.  Generally, you set the DefaultScreen
		/// and ScreenArgs properties before this.</para>
		/// </remarks>
		public virtual void Execute()
		{
			CommandExecuteArgs args = new CommandExecuteArgs(this);
			StandardCommands.Application.ShowDefaultScreen.Fire(args);
		}

		/// <summary>
		/// Determines if the action is allowed to execute, based upon  what screen was
		/// referenced.
		/// </summary>
		/// <remarks>
		/// <para>The scheme for determining the value of the action is fairly simple.  If
		/// no default screen has been set, then this property returns ActionState.Disabled;
		/// otherwise it returns ActionState.NotStarted.</para>
		/// <para>Different sorts of actions present different State values, all of which
		/// are available:</para>
		/// <list type="table">
		///     <item>
		///         <term><b>ActionState.NotStarted</b></term>
		///         <description>The ShowScreen action has not yet been executed.</description>
		///     </item>
		///     <item>
		///         <term><b>ActionState.StartingUp</b></term>
		///         <description>The ShowScreen action has begun being executed, but has not yet
		///			completed redirecting the user to the target screen.</description>
		///     </item>
		///     <item>
		///         <term><b>ActionState.Running</b></term>
		///         <description>The ShowScreen action has completed redirecting the user to the
		///			target screen.</description>
		///     </item>
		///     <item>
		///         <term><b>ActionState.ShuttingDown</b></term>
		///         <description>The ShowScreen action has entered its cleanup stage.</description>
		///     </item>
		///     <item>
		///         <term><b>ActionState.Disabled</b></term>
		///         <description>No default screen has been specified, so the action is
		///			inactive.</description>
		///     </item>
		///     <item>
		///         <term><b>ActionState.Finished</b></term>
		///         <description>The ShowScreen action has completed redirecting the user to the
		///			target screen.</description>
		///     </item>
		/// </list>
		/// </remarks>
		public virtual ActionState State
		{
			get
			{
				if(_defaultScreen == ScreenDefaultType.None)
					return ActionState.Disabled;
				return ActionState.NotStarted;
			}
		}
		private object _screenArgs;
		private ScreenDefaultType _defaultScreen = ScreenDefaultType.None;
	}
}
