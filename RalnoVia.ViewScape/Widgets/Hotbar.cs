/*
 * Lays out a skinnable bar of buttons inside a frame of eight border windows, as a row or,
 * rotated, as a column. Groups of HotbarButtons are registered through AddGroup, or as children
 * through AddChildCore, and start hidden. ShowGroup, HideGroup and the button methods change
 * visibility and then call RebuildHotbar. RebuildHotbar scales skin pixel sizes to the current
 * size and to the top-level window, places the visible buttons one after another and calls
 * PositionHotbar. The bar fades in only while both Activate and a MouseActive message are in
 * effect. Button clicks reach subscribers through HotbarButton.HotbarClick and then Hotbar.Click.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
	/// <summary>
	/// OnSSMsg overrides, such as Hotbar's, stop processing once Handled has been set by their base
	/// call.
	/// </summary>
	public class SSMsgEvent
	{
		public bool Handled = false;
		public SSMsg Message = SSMsg.None;
		public SSMsgEvent() 
		{
		}
	}

	/// <summary>
	/// Marks the message as a hotbar click and copies both ids from the click arguments.
	/// </summary>
	public class SSHotbarEvent : SSMsgEvent
	{
		public string GroupID;
		public string ButtonID;

		public SSHotbarEvent(HotbarClickEventArgs e)
		{
			Message = SSMsg.HotbarClick;
			ButtonID = e.ButtonID;
			GroupID = e.GroupID;
		}
	}

	public partial class Hotbar : AnimationWindow
	{
		/// <summary>
		/// Duration for both mouse-driven fades in OnSSMsg and for the fade-in in Activate.
		/// </summary>
		const int _FADE_TIME = 5000000; // 500 ms
		const double _LEFT_SIDE_ASPECT_RATIO = 0.4827586206896552;
		const double _RIGHT_SIDE_ASPECT_RATIO = 1.2413793103448276;
		const double _BACK_ASPECT_RATIO = 0.8620689655172413;
		const double _HOME_ASPECT_RATIO = 0.8620689655172413;
		const double _BUTTON_ASPECT_RATIO = 0.8620689655172413;
		const double _TOP_WIDTH_FRACTION = 1.08;
		const double _BOTTOM_WIDTH_FRACTION = 90.0/300.0;

		// Constants
		public const string _MAIN_BUTTON_GROUP = "MainButtons";
		public const string _HOME_BUTTON = "Home";
		public const string _BACK_BUTTON = "Back";
		public const string _RESIZE_BUTTON = "MaximizeRestore";
		public const string _OPTIONS_BUTTON = "Options";

		// Member properties
		private bool _active;
		private bool _mouseActive;
		/// <summary>
		/// Each border image property reads and writes these windows directly, so
		/// InitializeChildren must have created them first.
		/// </summary>
		private Window _topLeftBorder;
		private Window _topCenterBorder;
		private Window _topRightBorder;
		private Window _middleLeftBorder;
		private Window _middleRightBorder;
		private Window _bottomLeftBorder;
		private Window _bottomCenterBorder;
		private Window _bottomRightBorder;
		/// <summary>
		/// Insertion order is the order in which buttons of visible groups are laid out.
		/// </summary>
		private ArrayList _groups;
		/// <summary>
		/// These skin sizes act as proportions: the top, item and bottom heights split the bar's
		/// height, and the side widths are scaled by the top-level window size.
		/// </summary>
		private int _topBorderHeight;
		private int _bottomBorderHeight;
		private int _leftBorderWidth;
		private int _rightBorderWidth;
		private int _itemWidth;
		private int _itemHeight;
		private ContentAlignment _positionAlignment;
		private ButtonAlignment _buttonOrientation;
		/// <summary>
		/// Last location from SetBoundsCore; every rebuild passes it to PositionHotbar, so a size
		/// change keeps the bar's location.
		/// </summary>
		private Point _savedPosition;

		#region Member accessors
		[DefaultSkinnable]
		public string TopLeftBorderImage 
		{	 
			get { return _topLeftBorder.Background; } 
			set { _topLeftBorder.Background = value; } 
		}

		[DefaultSkinnable]
		public string TopCenterBorderImage 
		{	 
			get { return _topCenterBorder.Background; } 
			set { _topCenterBorder.Background = value; } 
		}

		[DefaultSkinnable]
		public string TopRightBorderImage 
		{	 
			get { return _topRightBorder.Background; } 
			set { _topRightBorder.Background = value; } 
		}

		[DefaultSkinnable]
		public string MiddleLeftBorderImage 
		{	 
			get { return _middleLeftBorder.Background; } 
			set { _middleLeftBorder.Background = value; } 
		}

		[DefaultSkinnable]
		public string MiddleRightBorderImage 
		{	 
			get { return _middleRightBorder.Background; } 
			set { _middleRightBorder.Background = value; } 
		}

		[DefaultSkinnable]
		public string BottomLeftBorderImage 
		{	 
			get { return _bottomLeftBorder.Background; } 
			set { _bottomLeftBorder.Background = value; } 
		}

		[DefaultSkinnable]
		public string BottomCenterBorderImage 
		{	 
			get { return _bottomCenterBorder.Background; } 
			set { _bottomCenterBorder.Background = value; } 
		}

		[DefaultSkinnable]
		public string BottomRightBorderImage
		{
			get { return _bottomRightBorder.Background; } 
			set { _bottomRightBorder.Background = value; } 
		}

		public int TopBorderHeight 
		{	 
			get { return _topBorderHeight; } 
			set { _topBorderHeight = value; }  
		}

		public int BottomBorderHeight 
		{	 
			get { return _bottomBorderHeight; } 
			set { _bottomBorderHeight = value; }  
		}

		public int LeftBorderWidth 
		{	 
			get { return _leftBorderWidth; } 
			set { _leftBorderWidth = value; }  
		}

		public int RightBorderWidth 
		{	 
			get { return _rightBorderWidth; } 
			set { _rightBorderWidth = value; }  
		}

		public int ItemWidth 
		{	 
			get { return _itemWidth; } 
			set { _itemWidth = value; }  
		}

		public int ItemHeight 
		{	 
			get { return _itemHeight; } 
			set { _itemHeight = value; }  
		}

		[DefaultSkinnable]
		public ContentAlignment PositionAlignment 
		{	 
			get { return _positionAlignment; } 
			set { _positionAlignment = value; }  
		}

		[DefaultSkinnable]
		public ButtonAlignment ButtonOrientation 
		{	 
			get { return _buttonOrientation; } 
			set { _buttonOrientation = value; }  
		}

		#endregion

		#region Public methods
		public void Activate(int fadeTime)
		{
			_active = true;
			// Only fade in if the mouse is registered as being on top of us as well
			// In that case, OnSSMsg(MouseActive) will fade us in next time the mouse
			// moves
			if (((Visible == false) && _mouseActive))
			{
				FadeIn(_FADE_TIME);
			}
		}

		public void Deactivate(int fadeTime)
		{
			_active = false;
			// Fades out whether or not the mouse is over the bar.
			FadeOut(fadeTime);
		}

		/// <summary>
		/// Only the first group with a matching id is shown; an unknown id is traced and causes no
		/// rebuild.
		/// </summary>
		public void ShowGroup(string groupID)
		{
			foreach (HotbarGroup group in _groups)
			{
				if (group.GroupID == groupID)
				{
					group.Visible = true;
					RebuildHotbar();
					return;
				}
			}
			Trace.WriteLine("Button group " + groupID + " was not found");
		}

		/// <summary>
		/// Hides every group with that id, and rebuilds even when none matched.
		/// </summary>
		public void HideGroup(string groupID)
		{
			foreach (HotbarGroup group in _groups)
			{
				if (group.GroupID == groupID)
				{
					group.Visible = false;
				}
			}
			RebuildHotbar();
		}

		public void HideAllGroups()
		{
			foreach (HotbarGroup group in _groups)
			{
				group.Visible = false;
			}
			RebuildHotbar();
		}

		/// <summary>
		/// Buttons become children and get the click handler at once, but nothing is repositioned
		/// until a group is shown.
		/// </summary>
		public void AddGroup(HotbarGroup group)
		{
			_groups.Add(group);
			group.Visible = false;
			foreach (HotbarButton button in group.Buttons)
			{
				Add(button);
				button.HotbarClick += new HotbarClickHandler(OnButtonClicked);
			}
		}

		public void ShowButton(string groupID, string buttonID)
		{
			HotbarGroup group = GetGroup(groupID);

			if (group == null)
				return;
			// Showing a button in a hidden group is ignored, whereas HideButton works whatever the
			// group's visibility.
			if (group.Visible == false)
				return;

			HotbarButton button = group.GetButton(buttonID);
			if (button == null)
				return;

			button.Visible = true;
			RebuildHotbar();
		}

		public void HideButton(string groupID, string buttonID)
		{
			HotbarButton button = GetButton(groupID, buttonID);
			if (button == null)
				return;

			button.Visible = false;
			RebuildHotbar();
		}

		public HotbarGroup GetGroup(string groupID)
		{
			foreach (HotbarGroup group in _groups)
			{
				if (group.GroupID == groupID)
					return group;
			}
			return null;
		}

		public HotbarButton GetButton(string groupID, string buttonID)
		{
			HotbarGroup group = GetGroup(groupID);

			if (group == null)
				return null;

			return group.GetButton(buttonID);
		}

		/// <summary>
		/// Removes and disposes every child window, then recreates the borders. InitializeChildren
		/// also replaces _groups with an empty list, so groups must be added again. Any exception
		/// is swallowed.
		/// </summary>
		public void ResetSkin()
		{
			try {
				lock (_childWindowsArray)
				{
					for (int i = _childWindowsArray.Count-1; i >= 0; i--)
					{
						Window child = _childWindowsArray[i] as Window;
						if (child != null)
						{
							Remove(child);
							IDisposable disp = child as IDisposable;
							if (disp != null)
								disp.Dispose();
						}
					}

					InitializeChildren();
				}
			} catch(Exception) {
			}
		}
		#endregion

		#region Event handlers
		public override void OnSSMsg(SSMsgEvent msg)
		{
			// The base sees the message first; if it marks it handled, mouse state is left
			// unchanged.
			base.OnSSMsg (msg);

			if (msg.Handled)
				return;

			switch (msg.Message)
			{
				case SSMsg.MouseActive:
					_mouseActive = true;
					if (_active)
					{
						FadeIn(_FADE_TIME);
					}
					break;

				case SSMsg.MouseInactive:
					// Mouse leaving fades out even while the bar is active.
					_mouseActive = false;
					FadeOut(_FADE_TIME);
					break;
			}
		}
		protected override void SetBoundsCore(int x, int y, int width, int height)
		{
			base.SetBoundsCore (x, y, width, height);

			// Remember this bounds so that we can position it again when someone goes to hotbar.Bounds.Width/Height = xx
			_savedPosition = Bounds.Location;

			// Update the hotbar to reflect this new position
			RebuildHotbar(Bounds.Size);
		}
		#endregion

		#region Protected methods
		protected virtual void InitializeChildren()
		{			
			_topLeftBorder = new Window();
			Add(_topLeftBorder);

			_topCenterBorder = new Window();
			Add(_topCenterBorder);

			_topRightBorder = new Window();
			Add(_topRightBorder);

			_middleLeftBorder = new Window();
			Add(_middleLeftBorder);

			_middleRightBorder = new Window();
			Add(_middleRightBorder);

			_bottomLeftBorder = new Window();
			Add(_bottomLeftBorder);

			_bottomRightBorder = new Window();
			Add(_bottomRightBorder);

			_bottomCenterBorder = new Window();
			Add(_bottomCenterBorder);

			_groups = new ArrayList();

			// Derived types skip this; SingletonHotbar applies its own defaults after this base
			// call returns.
			if (this.GetType() == typeof(Hotbar)) {
				Logging.WriteLog("Loading the Hotbar defaults");
				ApplyDefaults();
			}
		}
		#endregion

		#region Layout methods
		private void RebuildHotbar()
		{
			RebuildHotbar(Bounds.Size);
		}

		private void RebuildHotbar(Size size)
		{
			// Layout errors are logged and not rethrown; any child bounds set before the failure
			// stay as set.
			try
			{
				if (_buttonOrientation == ButtonAlignment.Horizontal)
				{
					RebuildHorizontalHotbar(_savedPosition.X, _savedPosition.Y, size.Width, size.Height);
				}
				else
				{
					RebuildVerticalHotbar(_savedPosition.X, _savedPosition.Y, size.Width, size.Height);
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine("Unable to rebuild the hotbar: " + e.ToString());
				Logging.WriteLog("Unable to rebuild the hotbar.  Please check to make sure your skin is correct.");
			}
		}

		private void RebuildHorizontalHotbar(int x, int y, int width, int height)
		{
			// Now I'm making some assumptions that everything uses the same ratios, so calculate _topBorderHeight top left's height, if everyone else uses the same ratio
			int totalHeight = _topBorderHeight + _itemHeight + _bottomBorderHeight;
			// Example: border heights 10 and 10, item height 60 and bar height 40 give a total of
			// 80, y1 = 40*10/80 = 5, y2 = 40*70/80 = 35 and a button row 30 high.
			int y1 = (int)( (float)height * (float)_topBorderHeight / totalHeight );
			int y2 = (int)( (float)height * (float)(_topBorderHeight + _itemHeight) / totalHeight);
			int itemHeight = y2 - y1;

			// Figure out how wide on the screen everything should be
			int x0, y0;
			// Side widths scale from the base width x0 to the top-level width, e.g. 20 px at x0 =
			// 800 on a 1600-wide window becomes 40.
			GetBaseDimensions(out x0, out y0);

			// Figure out the relative size of the sides
			int leftSideWidth = (int)((float)_leftBorderWidth * TopLevelControl.Bounds.Width / x0);
			int rightSideWidth = (int)((float)_rightBorderWidth * TopLevelControl.Bounds.Width / x0);

			// Size up the sides
			_topLeftBorder.Bounds = new Rectangle(0, 0, leftSideWidth, y1);
			_middleLeftBorder.Bounds = new Rectangle(0, y1, leftSideWidth, itemHeight);
			_bottomLeftBorder.Bounds = new Rectangle(0, y2, leftSideWidth, height-y2);

			// Position the buttons
			int curButtonX = _middleLeftBorder.Bounds.Right;

			ArrayList buttons = new ArrayList();
			foreach(HotbarGroup group in _groups)
			{
				if (group.Visible)
					buttons.AddRange(group.Buttons);
			}

			// Example: skin item 50x60 gives a ratio of 0.83, so a 30-high row makes each button
			// 25 wide. Hidden buttons take no space, and buttons of hidden groups keep their old
			// bounds.
			float buttonAspectRatio = (float)_itemWidth/(float)_itemHeight;

			foreach(HotbarButton button in buttons)
			{
				if (button.Visible)
				{
					button.Bounds = new Rectangle(curButtonX, y1, (int)(buttonAspectRatio*itemHeight), itemHeight);
					curButtonX = button.Bounds.Right;
				}
			}

			// Make the top and bottom of the center
			_topCenterBorder.Bounds = new Rectangle(leftSideWidth, 0, curButtonX - leftSideWidth, y1);
			_bottomCenterBorder.Bounds = new Rectangle(leftSideWidth, y2, curButtonX - leftSideWidth, height - y2);

			// Make the sides
			_topRightBorder.Bounds = new Rectangle(curButtonX, 0, rightSideWidth, y1);
			_middleRightBorder.Bounds = new Rectangle(curButtonX, y1, rightSideWidth, itemHeight);
			_bottomRightBorder.Bounds = new Rectangle(curButtonX, y2, rightSideWidth, height - y2);

			SetOrientations(ImageAngle.None, false, false);

			// Figure out our bounds and position it correctly
			int xsize = _topRightBorder.Bounds.Right;
			int ysize = height;
			this.PositionHotbar(x, y, xsize, ysize);
		}

		/// <summary>
		/// Same scheme turned sideways: _itemWidth splits the width, and the left/right border
		/// sizes become top/bottom heights scaled by y0. The windows named left and right end up on
		/// the top and bottom, and SetOrientations rotates their images.
		/// </summary>
		private void RebuildVerticalHotbar(int x, int y, int width, int height)
		{
			// Now I'm making some assumptions that everything uses the same ratios, so calculate _topBorderHeight top left's height, if everyone else uses the same ratio
			int totalHeight = _topBorderHeight + _itemWidth + _bottomBorderHeight;
			int x1 = (int)( (float)width * (float)_topBorderHeight / totalHeight );
			int x2 = (int)( (float)width * (float)(_topBorderHeight + _itemWidth) / totalHeight);
			int itemWidth = x2 - x1;

			// Figure out how wide on the screen everything should be
			int x0, y0;
			GetBaseDimensions(out x0, out y0);

			// Figure out the relative size of the sides
			int topSideHeight = (int)((float)_leftBorderWidth * TopLevelControl.Bounds.Height / y0);
			int bottomSideHeight = (int)((float)_rightBorderWidth * TopLevelControl.Bounds.Height / y0);

			// Size up the sides
			_topLeftBorder.Bounds = new Rectangle(0, 0, x1, topSideHeight);
			_middleLeftBorder.Bounds = new Rectangle(x1, 0, itemWidth, topSideHeight);
			_bottomLeftBorder.Bounds = new Rectangle(x2, 0, width-x2, topSideHeight);

			// Position the buttons
			int curButtonY = _middleLeftBorder.Bounds.Bottom;

			ArrayList buttons = new ArrayList();
			foreach(HotbarGroup group in _groups)
			{
				if (group.Visible)
					buttons.AddRange(group.Buttons);
			}

			float buttonAspectRatio = (float)_itemWidth/(float)_itemHeight;

			foreach(HotbarButton button in buttons)
			{
				if (button.Visible)
				{
					// Example: a column 25 wide with ratio 0.83 gives buttons 30 high, stacked
					// downward.
					button.Bounds = new Rectangle(x1, curButtonY, itemWidth, (int)(itemWidth/buttonAspectRatio));
					curButtonY = button.Bounds.Bottom;
				}
			}

			// Make the top/bottom of the center
			_topCenterBorder.Bounds = new Rectangle(0, topSideHeight, x1, curButtonY-topSideHeight);
			_bottomCenterBorder.Bounds = new Rectangle(x2, topSideHeight, width-x2, curButtonY-topSideHeight);

			// Make the sides
			_topRightBorder.Bounds = new Rectangle(0, curButtonY, x1, bottomSideHeight);
			_middleRightBorder.Bounds = new Rectangle(x1, curButtonY, itemWidth, bottomSideHeight);
			_bottomRightBorder.Bounds = new Rectangle(x2, curButtonY, width-x2, bottomSideHeight);

			SetOrientations(ImageAngle.RotateCW90, false, true);

			// Now position it
			int xsize = width;
			// The height adds the top side, the button run and the bottom side; the width is the
			// one given.
			int ysize = _topLeftBorder.Bounds.Height + _topCenterBorder.Bounds.Height + _topRightBorder.Bounds.Height;
			this.PositionHotbar(x, y, xsize, ysize);
		}

		/// <summary>
		/// Applies the same angle and mirroring to all eight border windows, so the frame images
		/// follow the bar's orientation.
		/// </summary>
		private void SetOrientations(ImageAngle angle, bool mirrorV, bool mirrorH)
		{
			_topLeftBorder.Angle = angle;
			_topCenterBorder.Angle = angle;
			_topRightBorder.Angle = angle;
			_middleLeftBorder.Angle = angle;
			_middleRightBorder.Angle = angle;
			_bottomLeftBorder.Angle = angle;
			_bottomRightBorder.Angle = angle;
			_bottomCenterBorder.Angle = angle;

			_topLeftBorder.MirrorV = mirrorV;
			_topCenterBorder.MirrorV = mirrorV;
			_topRightBorder.MirrorV = mirrorV;
			_middleLeftBorder.MirrorV = mirrorV;
			_middleRightBorder.MirrorV = mirrorV;
			_bottomLeftBorder.MirrorV = mirrorV;
			_bottomRightBorder.MirrorV = mirrorV;
			_bottomCenterBorder.MirrorV = mirrorV;

			_topLeftBorder.MirrorH = mirrorH;
			_topCenterBorder.MirrorH = mirrorH;
			_topRightBorder.MirrorH = mirrorH;
			_middleLeftBorder.MirrorH = mirrorH;
			_middleRightBorder.MirrorH = mirrorH;
			_bottomLeftBorder.MirrorH = mirrorH;
			_bottomRightBorder.MirrorH = mirrorH;
			_bottomCenterBorder.MirrorH = mirrorH;
		}
		#endregion

		#region Events
		private void OnButtonClicked(HotbarClickEventArgs e)
		{
			RaiseClickEvent(e);
		}

		// Define the Click event.
		public event HotbarClickHandler Click;

		private void RaiseClickEvent(HotbarClickEventArgs e)
		{
			// If there are no subscribers, return
			if (Click != null)
			{
				// Invokes the delegates.
				Click(e); 
			}
		}		

		#endregion

		#region Overrides
		/// <summary>
		/// A HotbarGroup child is routed into AddGroup rather than being added as a window; its
		/// buttons become the children instead.
		/// </summary>
		protected override void AddChildCore(object child)
		{
			HotbarGroup group = child as HotbarGroup;
			if (group != null)
			{
				AddGroup(group);
				return;
			}
			
			base.AddChildCore (child);
		}
		#endregion
	}

	public sealed class SingletonHotbar : Hotbar 
	{
		/// <summary>
		/// Created once when the type is initialised.
		/// </summary>
		public static readonly SingletonHotbar Instance = new SingletonHotbar();
		
		protected override void InitializeChildren()
		{
			base.InitializeChildren ();
			
			// The type check in Hotbar fails for this class, so defaults are applied here with
			// typeof(Hotbar) instead.
			if (this.GetType() == typeof(SingletonHotbar)) {
				Logging.WriteLog("Loading the SingletonHotbar defaults");
				ApplyDefaults(this, typeof(Hotbar));
			}
		}
	}

	public class HotbarClickEventArgs
	{
		public string GroupID;
		public string ButtonID;

		public HotbarClickEventArgs(string groupID, string buttonID)
		{
			GroupID = groupID;
			ButtonID = buttonID;
		}

		public HotbarClickEventArgs(HotbarButton button)
		{
			GroupID = button.GroupID;
			ButtonID = button.ButtonID;
		}
	}

	public class HotbarButton : Button
	{
		private string _buttonID;
		public string ButtonID 
		{	 
			get { return _buttonID; } 
			set { _buttonID = value; }  
		}

		private string _groupID;
		public string GroupID 
		{	 
			get { return _groupID; } 
			set { _groupID = value; }  
		}

		public HotbarButton(string buttonID, string groupID) : base() 
		{	 
			_buttonID = buttonID;
			_groupID = groupID;

			if (this.GetType() == typeof(HotbarButton)) {
				ApplyDefaults();
			}
		}

		public HotbarButton() : base() 
		{	 
			if (this.GetType() == typeof(HotbarButton)) {
				ApplyDefaults();
			}
		}
		
		public event HotbarClickHandler HotbarClick;

		/// <summary>
		/// The base implementation is not called here; only HotbarClick is raised, carrying this
		/// button's ids, and the EventArgs passed in is ignored.
		/// </summary>
		protected override void RaiseClickedEvent(EventArgs e)
		{
			// If there are no subscribers, return
			if (HotbarClick != null)
			{
				// Invokes the delegates
				HotbarClick(new HotbarClickEventArgs(this));
			}
		}
	}
}
