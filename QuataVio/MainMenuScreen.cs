using System;

using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia.ViewScape.Input;
using RalnoVia.Menus;
using RalnoVia.Serialization;
using RalnoVia.Registration;
using RalnoVia.Util.Helpers;

namespace RalnoVia.BeyondMedia
{
	/// <summary>
	/// Screen encapsulating the console's main menu
	/// </summary>
	public class MainMenuScreen : ScreenBase
	{
		#region Constants
		/// <summary>
		/// How often we should update the trial elements
		/// </summary>
		const int _MODE_CHECK_INTERVAL = 5;	// seconds
		#endregion

		#region Event Handlers
		/// <summary>
		/// Event that's raised when a menu item is activated
		/// </summary>
		public event MenuItemActivatedEventHandler MenuItemActivated;
		#endregion

		#region Data Members
		/// <summary>
		/// The animator that controls animating heads
		/// </summary>
		Animator _menuImageAnimator = null;

    /// <summary>
    /// Spinner the mesh head
    /// </summary>
    MeshSpinner _menuMeshSpinner = null;

		/// <summary>
		/// For showing an image behind the menu
		/// Location is filled in by the animator
		/// </summary>
		Window _menuImage = null;

    /// <summary>
    /// For showing a mesh behind the menu
    /// Location is filled in by the animator
    /// </summary>
    MeshWindow _menuMesh = null;

		/// <summary>
		/// The main menu (typically horizontal)
		/// </summary>
		CenteredMenu _mainMenu = null;

		/// <summary>
		/// Button for scrolling the menu up or right
		/// </summary>
		Button _upButton = null;

		/// <summary>
		/// Button for scrolling the menu down or left
		/// </summary>
		Button _downButton = null;

		/// <summary>
		/// The last time we checked the mode
		/// </summary>
    DateTime _lastModeCheck;

    /// <summary>
    /// The state of the skin elements for trialware elements
    /// </summary>
    bool _lastState;

		#endregion

    #region Properties
    /// <summary>
		/// Animator used to animate head transitions
		/// </summary>
		public Animator MenuImageAnimator { get { return _menuImageAnimator; } }

    /// <summary>
    /// Animator used to spin mesh menu images
    /// </summary>
    public MeshSpinner MenuMeshSpinner { get { return _menuMeshSpinner; } }

		/// <summary>
		/// Head image behind the menu
		/// </summary>
		public Window MenuImage { get { return _menuImage; } }

    /// <summary>
    /// Head mesh behind the menu
    /// </summary>
    public MeshWindow MenuMesh { get { return _menuMesh; } }

		/// <summary>
		/// The main menu's window
		/// </summary>
		public CenteredMenu MainMenu { get { return _mainMenu; } }

		/// <summary>
		/// The menu's up button
		/// </summary>
		public Button UpButton { get { return _upButton; } }

		/// <summary>
		/// The menu's down button
		/// </summary>
		public Button DownButton { get { return _downButton; } }
		#endregion

		#region Construction

		/// <summary>
		/// Constructs the console's main menu.
		/// Widget layout is not specified here and must be provided in the skin
		/// definition file
		/// </summary>
		public MainMenuScreen()
		{
			_menuImageAnimator = new Animator();
      _menuMeshSpinner = new MeshSpinner();

			_menuImage = new AnimationWindow();
			Add(_menuImage);
			_menuImage.Visible = false;
			_menuImage.StretchBackground = false;

      _menuMesh = new MeshWindow();
      Add(_menuMesh);
      _menuMesh.Visible = false;

			_upButton = new Button();
			Add(_upButton);
			_upButton.Click += new EventHandler(ScrollMenuUp_Click);

			_downButton = new Button();
			Add(_downButton);
			_downButton.Click += new EventHandler(ScrollMenuDown_Click);

			_mainMenu = new CenteredMenu();
			Add(_mainMenu);
			_mainMenu.Focus();
			_mainMenu.ItemActivated += new ItemActivatedEventHandler(MainMenu_ItemActivated);
			_mainMenu.SelectedIndexChanged += new EventHandler(MainMenu_SelectedIndexChanged);

      SingletonFeatureManager.Instance.GetFeatureAsBool(FeatureIndex.ShouldShowUpdateScreen, out _lastState);

      _lastModeCheck = DateTime.Now;
		}
		#endregion

		#region Overrides
		/// <summary>
		/// This method is called when the time frame has changed
		/// </summary>
		public override void FrameMove(DateTime currentTime)
		{
			base.FrameMove (currentTime);
		
			// Animate the head
      _menuImage.Bounds = _menuImageAnimator.Animate(currentTime);
      _menuMesh.Bounds  = _menuImageAnimator.Animate(currentTime);

			// Raise a dirty event if the head is still moving
			if (_menuImageAnimator.Active(currentTime))
				RaiseDirtyEvent();

      // Update any trial elements.  These elements are created in the skin and are ignored when they
      // are not visible.
      UpdateTrialElements();
		}

		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore (x, y, width, height);
		}

		/// <summary>
		/// Called by the shell to perform post-skinning adjustments that are not automatically calculated.
		/// </summary>
		public override void AdjustBounds()
		{
			base.AdjustBounds ();
			
			// Tell the animator to calculate a destination bounds for the head based
			// on the desktop's size and the heads defined in the skin
			int spotWidth, spotHeight;
			GetBaseDimensions(out spotWidth, out spotHeight);
			_menuImageAnimator.AdjustBounds(TopLevelControl.Bounds, spotWidth, spotHeight);
		}

		protected override void InitializeSkin()
		{
			base.InitializeSkin ();
			MainMenu_SelectedIndexChanged(this, EventArgs.Empty);
		}

		public void UpButton_OnClick(object sender, EventArgs e)
		{
			_mainMenu.ScrollUp();
		}

		public void DownButton_OnClick(object sender, EventArgs e)
		{
			_mainMenu.ScrollDown();
		}

		void ScrollMenuDown_Click(object sender, EventArgs e)
		{
			_mainMenu.ScrollDown();
		}

		void ScrollMenuUp_Click(object sender, EventArgs e)
		{
			_mainMenu.ScrollUp();
		}

		/// <summary>
		/// Occurs when a menu item is clicked
		/// </summary>
		void MainMenu_ItemActivated(object sender, ItemActivatedArgs args)
		{
			RaiseMenuItemActivatedEvent(args);
		}

		/// <summary>
		/// Occurs when a different menu item is hovered over
		/// </summary>
		void MainMenu_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Fade the up and down arrow when at the ends of the list
			if (_mainMenu.SelectedIndex == 0)
        _upButton.FadeOut((int)TimeSpan.TicksPerMillisecond * 250);
			else
        _upButton.FadeIn((int)TimeSpan.TicksPerMillisecond * 500);

			if (_mainMenu.SelectedIndex == _mainMenu.Items.Count - 1)
        _downButton.FadeOut((int)TimeSpan.TicksPerMillisecond * 250);
			else
        _downButton.FadeIn((int)TimeSpan.TicksPerMillisecond * 500);
			
			// Set the new image behind the menu
			_menuImage.Visible = false;
      _menuMesh.Visible = false;
      IMenuItemInfo item = (IMenuItemInfo)_mainMenu.Items[_mainMenu.SelectedIndex];
			if (item.DisplayGraphic.Length > 0)
			{
        _menuImage.Background = item.DisplayGraphic;
				_menuImage.Visible = true;
			}

      // Set the new mesh behind the menu
      if (item.DisplayMesh.Length > 0)
      {
        _menuMesh.Mesh = item.DisplayMesh;
        _menuMesh.Visible = true;

        // add the mesh spinner to it.
        IAddChild serialObj = _menuMesh as IAddChild;
        if (null != serialObj)
          serialObj.AddChild(_menuMeshSpinner);
      }

			// Start the head animating
      _menuImageAnimator.Reset(DateTime.Now);
		}

    /// <summary>
    /// Toggle the visibility of the body panel if the mode is different
    /// </summary>
    private void UpdateTrialElements()
    {
      // check every 5 seconds for the mode
      long minTime = 5L * (long)TimeSpan.TicksPerSecond;
      if (DateTime.Now.Ticks - _lastModeCheck.Ticks <= minTime)
        return;

      // get the mode state
      bool modeState = false;
      SingletonFeatureManager.Instance.GetFeatureAsBool(FeatureIndex.ShouldShowUpdateScreen, out modeState);

      // reload the menu to update the skin elements when the state changed
      if (modeState != _lastState)
        SingletonMenuManager.Instance.Reload(_mainMenu.Menu);

      // store the time and the new state
      _lastModeCheck = DateTime.Now;
      _lastState = modeState;
    }
		#endregion

    #region Protected Methods
    /// <summary>
    /// Method raises the custom menu item activated event
    /// </summary>
    /// <param name="args">Event arguments</param>
		protected void RaiseMenuItemActivatedEvent(ItemActivatedArgs args)
		{
			if (MenuItemActivated == null)
				return;

			MenuItemActivatedArgs eventArgs;
      IMenuItemInfo item = (IMenuItemInfo)_mainMenu.Items[args.ActivatedIndex];
			eventArgs = new MenuItemActivatedArgs(item);

			MenuItemActivated(this, eventArgs);
		}
    #endregion
	}
}
